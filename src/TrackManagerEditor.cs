using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using VRTK;


// Class: Track Header.
[System.Serializable]
public class TrackHeader : ScriptableObject
{
    public Rect rectWindow;
    public Vector2 m_ScrollPos;
    public int rootID;
    public int m_TrackBPM = 120;

    public List<TrackNode> m_Nodes = new List<TrackNode>();

    public void Initialize(string nodeName, int nodeID)
    {
        // The root window gets a fixed 150x150 size; only its size is set, not its position.
        rectWindow.size = new Vector2(150, 150);
        rootID = nodeID;
        name = nodeName;
    }
}

[System.Serializable]
public class TrackNode : ScriptableObject
{

    // All of the below variables are exposed for easy access in the Track Manager Window.
    // Thus, no need to make room for Getters and Setters.
    // All these values are serialized since we want to make them persistent with the Scriptable Object.
    public Rect rectWindow;

    // Node Audio.
    public enum NodeAudioType
    {
        ACTIVATE,
        DEACTIVATE,
        INTERACT,
        COMPLETE,
        TYPE_COUNT
    }
    [System.Serializable]
    public class ListWrapper
    {
        public List<VocoloxClip> vList = new List<VocoloxClip>();
    }
    /// <summary>
    /// Initialize resizes both clip lists to one slot per NodeAudioType, so they can be indexed by
    /// (int)NodeAudioType.
    /// </summary>
    public List<ListWrapper> m_vocoloxClips = new List<ListWrapper>();
    public List<AudioClip> m_audioClips = new List<AudioClip>();

    public OnSuccess m_InteractType = OnSuccess.FadeOut;

    [HideInInspector]
    public bool m_Editable = true;

    public bool m_PlayMyClip;
    public string m_Tag;
    public SpeakerEnumerationDefinition m_speakerID; 

    // Activate Links.
    public List<int> m_EnterActivateID = new List<int>();
    public List<TrackNode> m_ChildrenActivate = new List<TrackNode>();

    // Deactivate Links.
    public List<int> m_EnterDeactivateID = new List<int>();
    public List<TrackNode> m_ChildrenDeactivate = new List<TrackNode>();


    // Node Identification.
    [HideInInspector]
    public int id;

    // Gesture Settings. This value will be set within the Unity Inspector.
    public MotionGraphDefinition m_MotionGraph;

    public enum NodeFunctionType
    {
        TRACK,
        ANDGATE,
        ORGATE
    }
    [HideInInspector]
    public NodeFunctionType m_nodeType;

    [System.NonSerialized]
    public AudioSource m_SourcePlayer;

    public SYNC_TYPE m_SyncType;
    public int m_beatDuration;

    [System.NonSerialized]
    public bool m_linkActivate;

    [System.NonSerialized]
    public bool m_linkDeactivate;

    [System.NonSerialized]
    public Color m_WindowColor = Color.white;

    // Miscellaneous.
    // Useful in tree traversal.
    [System.NonSerialized]
    public bool m_FoldoutActivate;

    [System.NonSerialized]
    public bool m_FoldoutDeactivate;

    [System.NonSerialized]
    public List<TrackNode> m_ParentNodes = new List<TrackNode>();

    /// <summary>
    /// Counts the activate parents added through AddActivate; AddActivate and RemoveActivate keep
    /// it equal to m_ParentNodes.Count.
    /// </summary>
    public int m_numParents;
    //sfx
    [System.NonSerialized]
    public bool[] m_ClipFoldout = new bool[(int)NodeAudioType.TYPE_COUNT];
    [System.NonSerialized]
    public int m_HeightInTree;

    //playing tracks
    bool playSong;
    bool childReady;
    float timer = 0;

    public void Initialize(string nodeName, int nodeID)
    {
        m_vocoloxClips.Resize((int)NodeAudioType.TYPE_COUNT);
        m_audioClips.Resize((int)NodeAudioType.TYPE_COUNT);

        name = nodeName;
        id = nodeID;
        // Starts as a 1x1 window, so GetWidth on a leaf returns 1 until the size is changed.
        rectWindow.size = new Vector2(1f, 1f);
    }

    public void Translate(Vector2 t)
    {
        rectWindow.center += t;
    }

    public void Translate(float x, float y)
    {
        Translate(new Vector2(x, y));
    }

    // Method: GapSize.
    // -- The length between each sibling node (node with same parent).
    public static float GapSize()
    {
        return 5f;
    }

    // Get the Width of the node and its children observing some padding between the parents and its children. 
    public float GetWidth()
    {
        // A variable to hold the total width.
        float childrenWidth = 0f;

        // If its empty, return its own width.
        if (this.m_ChildrenActivate.Count <= 0)
        {
            return rectWindow.width;
        }

        // Runs through each child and getting the width of each and summing them together. 
        foreach (TrackNode i in m_ChildrenActivate)
        {
            childrenWidth += i.GetWidth();
        }

        // Gets the total width of the slots plus the gap in between the nodes.
        childrenWidth += Mathf.Max(0, m_ChildrenActivate.Count - 1) * GapSize();

        // Take the maximum distance between this node width and the padded children width.
        return Mathf.Max(childrenWidth, rectWindow.width);
    }

    // Aligns the children next to each other for organized purposes.
    public void AlignChildren()
    {
        if (m_ChildrenActivate.Count <= 0)
        {
            return;
        }

        //x stay in the same position
        //find middle by just taking half of the width
        float childrenWidth = rectWindow.position.x;
        // Picks the starting x for the first child: half of the subtree width for an even count,
        // the full subtree width for an odd count, and no shift for a single child.
        if (m_ChildrenActivate.Count > 1)
        {
            if (m_ChildrenActivate.Count % 2 == 0)
            {
                childrenWidth -= GetWidth() / 2f;
            }else
            {
                childrenWidth -= GetWidth();
            }
        }
        
        // Keep track of the height of the children nodes.
        float childrenHeight = rectWindow.max.y + 50f;

        for (int i = 0; i < m_ChildrenActivate.Count; i++)
        {
            TrackNode thisNode = m_ChildrenActivate[i];

            TrackNode nextNode = (i + 1) >= m_ChildrenActivate.Count ? null : m_ChildrenActivate[i + 1]; 
            
            thisNode.rectWindow.position = new Vector2(childrenWidth, childrenHeight);
            // Increment the starting index 
            childrenWidth += thisNode.GetWidth();

            if (nextNode != null)
            {
                // Moves along by the full width of this child plus half the width of the next one.
                childrenWidth += nextNode.GetWidth() * 0.5f;
            }
            thisNode.AlignChildren();
        }
    }

    // Utility: Query if the List contains the node.
    public bool IsNodeIn(List<TrackNode> list, TrackNode findingNode)
    {
        // Go through each node in the list, compare the ID's.

        foreach (TrackNode item in list)
        {
            // The current node is in the node, return true.
            if (findingNode.id == item.id)
            {
                return true;
            }
        }
        // Node is out of the list, return false.
        return false;
    }
    public bool IsNodeIn(List<int> list, int id)
    {
        foreach (int item in list)
        {
            if (id == item)
            {
                return true;
            }
        }
        return false;
    }

    // Utility: Change ID if it exists.
    //checks where it is in the list and change it to the given to id
    public void ChangeIDIfExists(int from, int to)
    {

        // Check the from Activate ID list.
        for (int i = 0; i < m_EnterActivateID.Count; i++)
        {
            if (m_EnterActivateID[i] == from)
            {
                m_EnterActivateID[i] = to;
                break;
            }
        }

        // Check the from Deactivate ID list.
        for(int j =0; j < m_EnterDeactivateID.Count; j++)
        {
            if (m_EnterDeactivateID[j] == from)
            {
                m_EnterDeactivateID[j] = to;
                break;
            }
        }
    }

    // Utility: Add node if it doesn't already exist in the child list.
    private void AddUtility(List<TrackNode> childList, List<int> idList, TrackNode node)
    {
        // Membership is tested by id, so a different node object with the same id is not added.
        if (!IsNodeIn(childList, node))
        {
            childList.Add(node);
            idList.Add(node.id);
        }
    }


    // Method: Add Link.
    // -- Adds a node to the current node's children list. 
    // -- If the node already exists, this method will prevent a overwrite. 
    // -- Children Activate: Triggered sequentially, at the same time as parent, when parent is activated/hit.
    // -- Children Deactivate: Triggered at the same time, when the parent is deactivated/missed.
    public void AddActivate(TrackNode newNode)
    {
        // The parent link is added only once per parent, so calling this again does not raise
        // m_numParents.
        AddUtility(m_ChildrenActivate, m_EnterActivateID, newNode);
        //only get added to only child list once
        if(IsNodeIn(m_ChildrenActivate, newNode) && !newNode.m_ParentNodes.Contains(this))
        {
            newNode.m_numParents++;
            newNode.m_ParentNodes.Add(this);
        }
    }
    public void AddDeactivate(TrackNode newNode)
    {
        AddUtility(m_ChildrenDeactivate, m_EnterDeactivateID, newNode);
    }

    // Method: Remove node.
    public void RemoveActivate(TrackNode newNode)
    {
        if (IsNodeIn(m_ChildrenActivate, newNode))
        {
            // The count goes down only when a recorded parent link was actually removed, which
            // keeps m_numParents in step with m_ParentNodes.
            if (newNode.m_ParentNodes.Remove(this))
            {
                newNode.m_numParents--;
            }
        }
        m_ChildrenActivate.Remove(newNode);
        m_EnterActivateID.Remove(newNode.id);
    }
    public void RemoveDeactivate(TrackNode newNode)
    {
        m_ChildrenDeactivate.Remove(newNode);
        m_EnterDeactivateID.Remove(newNode.id);
    }


    public void ResetPlay()
    {
        if (m_SourcePlayer)
            m_SourcePlayer.Stop();
        playSong = false;
        childReady = false;
        timer = 0;
    }

    public void StopPlay()
    {
        if (m_SourcePlayer)
            m_SourcePlayer.Stop();
    }
    // Method: Play Track.
    public void PlayTrack(int sampleBPM = 120)
    {
        if (playSong == false)
        {
            foreach(TrackNode dElem in m_ChildrenDeactivate)
            {
                dElem.StopPlay();
            }
            if (m_SourcePlayer)
            {
                m_SourcePlayer.clip = m_audioClips[(int)NodeAudioType.COMPLETE];
                m_SourcePlayer.loop = true;
                m_SourcePlayer.Play();
            }
            playSong = true;
        }
        if (childReady == false) { 
            timer += 1f / 60f;
            float predictTime = m_beatDuration / (sampleBPM / 60.0f);
            if (timer >= predictTime)
            {
                Debug.Log(timer);
                childReady = true;
            }
        }else {
            foreach (TrackNode elem in m_ChildrenActivate)
            {
                if(elem.m_PlayMyClip)
                    elem.PlayTrack(sampleBPM);
            }
        } 
    }
}


// System lists resize.
static public partial class SystemListExtensions
{
    /// <summary>
    /// Shrinking removes items from the end; growing adds copies of element, which is default(T)
    /// unless one is given. The asserts only run in debug builds.
    /// </summary>
    public static void Resize<T>(this List<T> list, int size, T element = default(T)) {
        System.Diagnostics.Debug.Assert(list != null);
        System.Diagnostics.Debug.Assert(size >= 0);

        int count = list.Count;

        if (size < count)
        {
            list.RemoveRange(size, count - size);
        }
        else if (size > count)
        {
            list.AddRange(Enumerable.Repeat(element, size - count));
        }
    }
}
