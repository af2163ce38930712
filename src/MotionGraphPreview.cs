/*
 * At startup, spawns a preview for each assigned motion graph. A graph with one point gets a
 * PulseNote clone placed at that point. A graph with more points gets a StreakNote clone whose
 * LineRenderer runs through every point in order. A graph with no points spawns nothing. Each
 * clone takes the graph asset's name.
 */
using UnityEngine;

public class MotionGraphPreview : MonoBehaviour {

    [SerializeField]
    public MotionGraphDefinition[] m_PreviewGraphs;
    [SerializeField]
    GameObject PulseNote;
    [SerializeField]
    GameObject StreakNote;

    // Use this for initialization
    void Start () {
        foreach(var graph in m_PreviewGraphs)
        {
            if (graph.IsPulseNote())
            {
                // Create the clones here.
                GameObject pulseNote = Instantiate(PulseNote);
                pulseNote.transform.position = graph.points[0].point;
                pulseNote.name = graph.name;
            }
            else if (graph.IsStreakNote())
            {
                GameObject streakNote = Instantiate(StreakNote);
                streakNote.name = graph.name;
                // The StreakNote prefab must carry a LineRenderer, and positionCount is set first
                // so every SetPosition index is in range.
                LineRenderer line = streakNote.GetComponent<LineRenderer>();
                line.positionCount = graph.points.Count;
                for (int i = 0; i < graph.points.Count; ++i)
                {
                    line.SetPosition(i, graph.points[i].point);
                }
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
