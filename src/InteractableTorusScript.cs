/*
 * Handles one ring of a streak note. A controller light entering the ring activates it when it is
 * within two steps of the parent's expected ring; this advances the parent's index and hover state
 * and makes the ring grow for a set time. Leaving the last activated ring resets the parent and
 * every ring under it. Separately, while pulse is set, the ring's scale swings between zero and
 * maxScale.
 */
using UnityEngine;
using VRTK;

public class InteractableTorusScript : MonoBehaviour {

    bool interacted = false;
    bool interact_finish = false;
    [HideInInspector]
    public bool pulse = false;
    [HideInInspector]
    public int scaleValue;
    
    /// <summary>
    /// Kept so ResetVariables can restore the countdown after Update has used up timeToScaleLerp.
    /// </summary>
    float originalDuration;
    [SerializeField]
    private float timeToScaleLerp = 2f;
    private float dt = 1f / 60f;

    private Vector3 scalePerFrame = new Vector3();
    private Vector3 originalScale = new Vector3();
    private Vector3 scaleAfterLerp = new Vector3();

    [HideInInspector]
    public StreakNoteScript cont_parent;
    public float maxScale;
    private bool reverseLerp;
    [HideInInspector]
    public float currentScale;
    [SerializeField]
    private float timeToScaleFactor;

    [SerializeField]
    private GameObject hoverParticles;


    // Use this for initialization
    void Start () {
        originalDuration = timeToScaleLerp;
        // Growth per frame chosen so that 60 frames per second reach scale*(1+0.1*scaleValue) when
        // the timer ends: with scale 1, scaleValue 3 and 2 seconds, each frame adds 0.3/120 =
        // 0.0025.
        scalePerFrame = (transform.localScale * (1 + scaleValue * 0.1f) - transform.localScale) * (dt / timeToScaleLerp);
        originalScale = transform.localScale;

    }

    private void OnTriggerEnter(Collider collision)
    {
        if (interacted == false && collision.gameObject.GetComponent<ControllerLight>() != null && cont_parent != null)
        {
            // Absolute distance between this ring and the parent's expected ring: expected 4 with
            // scaleValue 2 gives 2, which passes, while scaleValue 7 gives 3, which does not.
            int diff = Mathf.Max(cont_parent.currentTorusToScale, scaleValue) - Mathf.Min(cont_parent.currentTorusToScale, scaleValue);

            // turn on controller light
            if (diff < 3)
            {
                // TurnOnControllerLight
                collision.gameObject.GetComponent<ControllerLight>().SetTipActivated();
                //Set the Transform to know where to point.
                collision.gameObject.GetComponent<ControllerLight>().SetNoteTransform(this.transform);
                // The first controller light that activates a ring is kept as the parent's
                // controller for later exits.
                if (cont_parent.controller == null)
                    cont_parent.controller = collision.gameObject.GetComponent<ControllerLight>();

                // The parent now expects the next ring, and OnTriggerExit checks this same value
                // to know this ring was the last one activated.
                cont_parent.currentTorusToScale = scaleValue + 1;
                ///** Set the activated Index */
                cont_parent.GetComponent<StreakNode>().ActivatedIndex = cont_parent.currentTorusToScale;
                interacted = true;
                if (cont_parent.GetCurrentState() == NoteState.Active)
                {
                    cont_parent.ToggleHover(NoteState.Hovered);
                }
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        // Acts only when this ring is the last one activated, so leaving earlier rings does
        // nothing.
        if (cont_parent != null && other.gameObject.GetComponent<ControllerLight>() != null && cont_parent.currentTorusToScale == scaleValue + 1 && cont_parent.controller != null)
        {
            // Turn off controller light:
            cont_parent.controller.SetTipInActivated();
            if (cont_parent.GetCurrentState() == NoteState.Hovered)
            {
                cont_parent.ToggleHover(NoteState.Active);
            }
            cont_parent.currentTorusToScale = 1;
            ///** deActivate the Index */
            cont_parent.GetComponent<StreakNode>().ActivatedIndex = 0;
            //Reset instances under
            var interactables = cont_parent.GetComponentsInChildren<InteractableTorusScript>();
            // Every ring under the parent can be activated again once the index is back to 1.
            for (int i = 0; i < interactables.Length; i++)
            {
                interactables[i].interacted = false;
            }

        }

    }
    private void OnDisable()
    {
        ResetVariables();
    }

    // Update is called once per frame
    void Update () {
        // Scale grows by a fixed step per frame while the timer counts down in real seconds, so
        // the total growth depends on the frame rate.
        if (interacted == true && timeToScaleLerp > 0)
        {
            transform.localScale += scalePerFrame;
            timeToScaleLerp -= Time.deltaTime;
            if (timeToScaleLerp < 0)
                scaleAfterLerp = transform.localScale;
        }
        if (pulse)
        {
            // Scale ping-pongs, rising until it passes maxScale and then falling until it drops
            // below zero. Scale is written before the step, so the shown value trails currentScale
            // by one step.
            float lerp = dt / timeToScaleFactor;
            if (!reverseLerp)
            {
                transform.localScale = new Vector3(currentScale, currentScale, currentScale);
                currentScale += lerp;
                if (currentScale > maxScale)
                    reverseLerp = true;
            }
            else
            {
                transform.localScale = new Vector3(currentScale, currentScale, currentScale);
                currentScale -= lerp;
                if (currentScale < 0)
                    reverseLerp = false;
            }
        }

    }
    void ResetVariables()
    {
        interacted = false;
        // Disabling leaves the ring pulsing, with its growth timer and scale back at their
        // starting values.
        pulse = true;
        timeToScaleLerp = originalDuration;
        transform.localScale = originalScale;
    }
    public bool GetInteracted()
    {
        return interacted;
    }
    public bool GetInteractFinish()
    {
        return interact_finish;
    }
}
