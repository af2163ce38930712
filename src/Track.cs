using UnityEngine;
using System.Collections.Generic;
using VRTK;


// Class: Track.
// -- Represents a single track or trail of Motion Graph Nodes.
// -- Can only access an expose make changes through Unity Editor Inspector. Thus, Serialized.
// -- Nodes themselves, are not serialized, since we want to reset certain node values at the start or end of track.
public class Track
{
    public string name;

    public List<TrackNode> m_Nodes = new List<TrackNode>();

    /// <summary>
    /// Shares the header's node list instead of copying it, so changes made through either one show
    /// up in both.
    /// </summary>
    public Track(TrackHeader header)
    {
        name = header.name;
        m_Nodes = header.m_Nodes;
    }
}
