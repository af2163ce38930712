using UnityEngine;
using System.Collections;

/// <summary>
/// Splits an object in two: the original is hidden and stays put, while a clone follows it and is
/// shoved away by nearby pushers.
/// </summary>
public class Push : MonoBehaviour {

    [SerializeField]
    private Component[] m_AbductComponents;

    enum BODYTYPE
    {
        ORIGINAL,
        BODYSNATCHER
    };
    private BODYTYPE m_BodyType = BODYTYPE.ORIGINAL;

    [SerializeField]
    private Pusher[] m_Pushers;
    [SerializeField]
    private float m_LerpRate = 10;
    [SerializeField]
    private bool m_AbductGameObject = true;
    [SerializeField]
    private bool m_AbductByType = true;

    private GameObject m_BodysnatcherGameObject;
    private GameObject m_OriginalGO;

    void Start ()
    {
        //clone the current gameobject
        if(m_AbductGameObject && m_BodyType == BODYTYPE.ORIGINAL)
        { 
            string originalName = name;
            // The clone runs Start too, but its flags are set before that, so it does not clone
            // itself again.
            m_BodysnatcherGameObject = Instantiate(gameObject);
            m_BodysnatcherGameObject.name = originalName + " (Bodysnatcher)";
            m_BodysnatcherGameObject.transform.position = transform.position;

            Push push = m_BodysnatcherGameObject.GetComponent<Push>();
            push.m_BodyType = BODYTYPE.BODYSNATCHER;
            push.m_OriginalGO = gameObject;

            //disable the abducted components on the original
            foreach ( Component comp in m_AbductComponents )
            {
                Component component;
                //gets the type of the component that we have added in the inspector which we are going to disable
                if ( m_AbductByType )
                {
                    // By type, the original's own component of the same type is disabled, not the
                    // one from the inspector.
                    component = GetComponent( comp.GetType() );
                }
                else
                {
                    component = comp;
                }

                Behaviour behaviour = component as Behaviour;
                if ( behaviour )
                {
                    behaviour.enabled = false;
                    continue;
                }
                    
                Renderer renderer = component as Renderer;
                if ( renderer )
                {
                    renderer.enabled = false;
                    continue;
                }

                Collider collider = component as Collider;
                if ( collider )
                {
                    collider.enabled = false;
                    continue;
                }
            }
            //Mark the original as abducted at the end of the frame
            StartCoroutine( DelayedStart( ) );
        }
        else
        {
            m_BodysnatcherGameObject = gameObject;
        }

        //If this is the original, disable this script
        if( m_BodyType == BODYTYPE.ORIGINAL )
        {
            // The original stays still, and only the clone runs Update.
            enabled = false;
        }
    }

    IEnumerator DelayedStart( )
    {
        yield return new WaitForEndOfFrame( );
        gameObject.name += " (Abducted)";
    }

    void Update()
    {
        Vector3 offset = Vector3.zero;
        //move the transform based on all the pushers around him
        foreach ( Pusher current in m_Pushers )
        {
            //ignore the pusher if they don't exist
            if (current.transform == null)
            {
                continue;
            }
            //or don't have a range associated with it
            if (current.range <= 0)
            {
                continue;
            }
            //or doesn't have a force to push the colliding object
            if (current.force == 0)
            {
                continue;
            }

            Vector3 difference = transform.position - current.transform.position;
            float distance = difference.magnitude;
            //if the distance is bigger than the current allowed, check next pusher
            if (distance > current.range)
            {
                continue;
            }

            // Every pusher in range adds the same push no matter how close it is, in the direction
            // away from it.
            offset += difference.normalized * current.force * Time.deltaTime;
        }

        m_NextPoint = m_OriginalGO.transform.position + offset;
        // The clone chases the original's position plus the push, easing in at m_LerpRate per
        // second.
        transform.position = Vector3.Lerp(transform.position, m_NextPoint, m_LerpRate * Time.deltaTime);
    }

    [System.Serializable]
    public struct Pusher
    {
        public Transform transform;
        public float force;
        public float range;
    }

    Vector3 m_NextPoint = Vector3.zero;
}
