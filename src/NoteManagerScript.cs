/*
 * Builds the playable notes of a track. InitManager creates a Track from the header and spawns one
 * pulse or streak note per node through SpawnNote, then wires each note's activate and deactivate
 * children. SpawnNote appends exactly one entry to listOfNotes on every path, so position i
 * matches node i. Child links are looked up by node id, which therefore has to equal the node's
 * position. Pulse and streak components found on spawned notes are also collected into static
 * lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class NoteManagerScript : MonoBehaviour {
	/// <summary>
	/// Static, so every instance and any other script share these lists without needing a
	/// reference.
	/// </summary>
	[NonSerialized]
	public static List<PulseNode> listOfPulses = new List<PulseNode>();
	[NonSerialized]
	public static List<StreakNode> listOfStreaks = new List<StreakNode>();

    [SerializeField]
    private bool autoPlaySong;
	[SerializeField]
	private int numOfPulseNotes		= 0;
	[SerializeField]
	private int numOfStreakNotes	= 0;

	[SerializeField]
	public Vector3 PlayerOrigin;
	[SerializeField]
	public float ArmLength;

	public TrackHeader trackHeader;

	[SerializeField]
	private GameObject pulseNotePrefab = null;

	[SerializeField]
	private GameObject streakNotePrefab = null;

	/** Songs & Track in progress */
	[HideInInspector]
	public Track playingTrack;
	private List<BaseNoteScript> listOfNotes = new List<BaseNoteScript>();


	// Use this for initialization
	void Start () {
	}

	public void InitManager()
	{
		playingTrack = new Track(trackHeader);
		foreach (TrackNode node in playingTrack.m_Nodes)
		{
			MotionGraphDefinition graph = node.m_MotionGraph;

			SpawnNote(graph, node);			
		}

		// A second pass, because a node's children may appear later in the node list and only
		// exist after the first loop has finished.
		for (int i = 0; i < playingTrack.m_Nodes.Count; ++i)
		{
			List<TrackNode> childActivate = playingTrack.m_Nodes[i].m_ChildrenActivate;
			List<TrackNode> childDeactivate = playingTrack.m_Nodes[i].m_ChildrenDeactivate;

			// Pairs note i with node i, which relies on SpawnNote adding exactly one entry per
			// node.
			BaseNoteScript bns = listOfNotes[i];

			List<BaseNoteScript> notes = new List<BaseNoteScript>();
			for (int j = 0; j < childActivate.Count; ++j)
				notes.Add(listOfNotes[childActivate[j].id]);

			bns.SetNotesToActivate(notes.ToArray());
			// The same list is reused for both arrays; ToArray copies it first, so clearing it
			// does not empty the array already handed over.
			notes.Clear();

			for (int j = 0; j < childDeactivate.Count; ++j)
				notes.Add(listOfNotes[childDeactivate[j].id]);

			bns.SetNotesToDeactivate(notes.ToArray());
			notes.Clear();
		}
	}

	private void SpawnNote(MotionGraphDefinition m_MotionGraph, TrackNode node)
	{
		// A node with no graph, or a graph of neither kind, still gets an inactive placeholder
		// from the pulse prefab, which keeps list positions aligned with node ids.
		if (m_MotionGraph == null || (!m_MotionGraph.IsPulseNote() && !m_MotionGraph.IsStreakNote()))
		{
			Debug.LogError("Missing motion graph for node: " + node.name + ", spawning null Note");
			GameObject g = GameObject.Instantiate(pulseNotePrefab);
			g.transform.parent = this.transform;
			g.name = "NULL NOTE";
            g.SetActive(false);

			listOfNotes.Add(g.GetComponent<PulseNoteScript>());
			return;
		}

		BaseNoteScript bns = null;
		if (m_MotionGraph.IsPulseNote())
		{
			GameObject g = GameObject.Instantiate(pulseNotePrefab);

			// Only node 0 stays active at spawn; the other notes wait to be activated.
			if (node.id != 0)
				g.SetActive(false);

			g.transform.parent = this.transform;
			g.transform.position = m_MotionGraph.points[0].point;

			/** Solution: Cache Pulse Nodes */
			PulseNode pn = g.GetComponentInChildren<PulseNode>(true);
			if (pn)
				listOfPulses.Add(pn);
			/***************************/

			bns = g.GetComponent<PulseNoteScript>();
			listOfNotes.Add(g.GetComponent<PulseNoteScript>());
		}
		else if (m_MotionGraph.IsStreakNote())
		{
			GameObject g = GameObject.Instantiate(streakNotePrefab);

			// Disable it so it doesnt autostart playing.
			if (node.id != 0)
				g.SetActive(false);

			g.transform.parent = this.transform;
			/** Solution: Cache Streak Nodes */
			StreakNode sn = g.GetComponent<StreakNode>();
			if (sn)
				listOfStreaks.Add(sn);
			/***************************/

			// Defines which way the circles will be moving for each streak note.
			List<Vector3> points_dir = new List<Vector3>();
			g.GetComponent<StreakNode>().mgd = m_MotionGraph;
			foreach (MotionGraphDefinition.MotionPoint mp in m_MotionGraph.points)
			{
				// Pushes each point 0.1 outward along its direction from the world origin, so
				// (0,0,2) becomes (0,0,2.1); a point at the origin stays put, since normalizing
				// zero gives zero.
				Vector3 tempDir = (mp.point - Vector3.zero);
				tempDir.Normalize();
				Vector3 newPos = mp.point + 0.1f * tempDir;
				points_dir.Add(newPos);
			}

			//Put torus in correct position
			g.transform.position = points_dir[0];

			bns = g.GetComponent<StreakNoteScript>();
			listOfNotes.Add(g.GetComponent<StreakNoteScript>());
		}

		if (bns)
		{
            // Clips are taken only when the node has an entry for every audio type, each entry
            // indexed by its enum value.
            if (node.m_vocoloxClips.Count >= (int)TrackNode.NodeAudioType.TYPE_COUNT)
            {
                bns.VocoloxClipsOnActivate      = node.m_vocoloxClips[(int)TrackNode.NodeAudioType.ACTIVATE].vList.ToArray();
                bns.VocoloxClipsOnDeactivate    = node.m_vocoloxClips[(int)TrackNode.NodeAudioType.DEACTIVATE].vList.ToArray();
                bns.VocoloxClipsOnInteract      = node.m_vocoloxClips[(int)TrackNode.NodeAudioType.INTERACT].vList.ToArray();
                bns.VocoloxClipsOnComplete      = node.m_vocoloxClips[(int)TrackNode.NodeAudioType.COMPLETE].vList.ToArray();
            }

			bns.name = node.name;
			bns.m_AtmosTag = node.m_Tag;
			bns.instrument = node.m_speakerID;
			bns.interactedType = node.m_InteractType;
			bns.SyncType = node.m_SyncType;
			// Node 0 is flagged as the note that starts the track.
			if (node.id == 0)
				bns.m_StartsTrack = true;
		}
	}

	/// <summary>
	/// Returns the name of the first non-null clip, scanning the arrays in argument order and
	/// skipping null ones, or an empty string if no clip is found.
	/// </summary>
	private string GetFirstClipName(params VocoloxClip[][] clipsArray)
	{
		for (int i = 0; i < clipsArray.Length; ++i)
		{
			VocoloxClip[] tempArray = clipsArray[i];
			if (tempArray == null)
				continue;

			for (int j = 0; j < tempArray.Length; ++j)
			{
				VocoloxClip vc = tempArray[j];

				if (vc == null)
					continue;

				return vc.name;
			}
		}

		return string.Empty;
	}

	// Update is called once per frame
	void Update () {

	}
}
