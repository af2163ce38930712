/*
 * Spreads the members of one named swarm cluster across a list of active anchor transforms and
 * shows a marker object at each anchor. AddAnchor and RemoveAnchor update the active list and
 * markers, then redistribute the swarm. TryBreakSwarm, given the configured mood tag, switches
 * every member to pure flocking and speeds it up.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwarmManager : MonoBehaviour
{
    public static SwarmManager instance;

    [SerializeField] private string m_ClusterSwarm;
    [SerializeField] private string m_MoodBreakerTag;
    [SerializeField] private GameObject m_DebugTransformPrefab;
    private List<Transform> m_ActiveAnchors = new List<Transform>();
    /// <summary>
    /// One marker per anchor ever added; removing an anchor hides its marker by scaling it to zero
    /// instead of destroying it.
    /// </summary>
    private Dictionary<Transform, GameObject> m_DebugObjects = new Dictionary<Transform, GameObject>();

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    // enables spheres at the anchor points
    public void AddAnchor(Transform t)
    {
        // Re-adding an anchor that is still active grows its marker, e.g. a scale of 0.1 becomes
        // (0.1 + 0.01) * 2 = 0.22.
        if (m_DebugObjects.ContainsKey(t))
        {
            // Re-adding an existing anchor grows its marker, e.g. a scale of 0.1 becomes (0.1 +
            // 0.01) * 2 = 0.22; a marker hidden by RemoveAnchor comes back at the prefab's size.
            m_DebugObjects[t].transform.localScale += new Vector3(0.01f, 0.01f, 0.01f);
            m_DebugObjects[t].transform.localScale *= 2;
            // A marker hidden by RemoveAnchor comes back at the prefab's size instead.
            if (!m_ActiveAnchors.Contains(t))
                m_DebugObjects[t].transform.localScale = m_DebugTransformPrefab.transform.localScale;
            m_DebugObjects[t].transform.position = t.position;
        }
        else
        {
            GameObject obj = Instantiate(m_DebugTransformPrefab, t.position, t.rotation);
            m_DebugObjects.Add(t, obj);

            obj.transform.position = t.position;
            obj.name = "DebugAnchor_" + t.name;
        }

        if (!m_ActiveAnchors.Contains(t))
        {
            m_ActiveAnchors.Add(t);
        }

        RedistributeSwarm();
    }


    public void RemoveAnchor(Transform t)
    {
        if (m_DebugObjects.ContainsKey(t))
        {
            m_DebugObjects[t].transform.localScale = Vector3.zero;
        }

        if (m_ActiveAnchors.Contains(t))
        {
            m_ActiveAnchors.Remove(t);
        }

        RedistributeSwarm();
    }

    void RedistributeSwarm()
    {
        if (m_ActiveAnchors.Count == 0)
            return;

        var swarm = SwarmBehaviour.GetSwarmEntities(m_ClusterSwarm);

        // Integer division. Example: 10 members and 3 anchors give 3 each; the index is clamped at
        // the last anchor, so it receives the 4 left over.
        int distributionCount = swarm.Count / m_ActiveAnchors.Count;
        int counter = 0;

        int swarmIndexer = 0;
        foreach (SwarmBehaviour entitiy in swarm)
        {
            entitiy.SetAnchor(m_ActiveAnchors[swarmIndexer]);
            counter++;
            if (counter >= distributionCount)
            {
                counter = 0;
                swarmIndexer = Mathf.Min(m_ActiveAnchors.Count - 1, swarmIndexer + 1);
            }
        }
    }

    public void TryBreakSwarm(string moodTag)
    {
        if (moodTag == m_MoodBreakerTag)
        {
            var swarm = SwarmBehaviour.GetSwarmEntities(m_ClusterSwarm);

            foreach (SwarmBehaviour entitiy in swarm)
            {
                entitiy.AnchorSwarmRatio = 1.0f;
                // Multiplies each time the tag matches, so repeated matches compound the speed: 3,
                // then 9.
                entitiy.Speed *= 3;
            }
        }
    }

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
