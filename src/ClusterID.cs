/*
 * Component holding a serialized id string that converts implicitly to that string wherever a
 * string is expected.
 */
using UnityEngine;

public class ClusterID : MonoBehaviour
{
    [SerializeField] string id;
    
    public static implicit operator string(ClusterID cluster)
    {
        return cluster.id;
    }
}
