using System.Collections.Generic;
using UnityEngine;

// Motion Graph Asset.
[CreateAssetMenu(menuName = "FenteRix/Motion/Motion Graph")]
public class MotionGraphDefinition : ScriptableObject
{
    // When it was recorded.
    public string recordingTimeStamp = string.Empty;


    // Motion graph points with their respective times.
    [System.Serializable]
    public struct MotionPoint
    {
        public Vector3 point;                   // 3D position offset from the hit target for the note.
        public float frameTime;                 // Timepoint of each node along the graph recording.
    };
    [SerializeField]
    public List<MotionPoint> points = new List<MotionPoint>();

    /// <summary>
    /// Rejects a point that is closer than mindistancetoother to any existing point. The check is
    /// O(n) for each added point.
    /// </summary>
    public bool AddNewPoint(Vector3 p, float frametime, float mindistancetoother)
    {
        for (int i = 0; i < points.Count; ++i)
        {
            float distance = Vector3.Distance(points[i].point, p);
            Debug.Log(distance);
            if (distance < mindistancetoother)
            {
                return false;
            }
        }

        Debug.Log(points.Count);
        MotionPoint newResult;
        newResult.point = p;
        newResult.frameTime = frametime;
        points.Add(newResult);
        return true;
    }

    /// <summary>
    /// Points added this way keep frameTime 0 and skip the distance check.
    /// </summary>
    public void AddPointsFromArray(Vector3[] array)
    {
        foreach(var pt in array)
        {
            MotionPoint newResult = new MotionPoint();
            newResult.point = pt;
            points.Add(newResult);
        }
    }

    /// <summary>
    /// A single point is a pulse note, more than one is a streak, and an empty graph is neither.
    /// </summary>
    public bool IsPulseNote()
    {
        return points.Count == 1;
    }

    public bool IsStreakNote()
    {
        return points.Count > 1;
    }
};
