/*
 * Makes a mesh wobble by pushing each vertex along its normal by a sine-plus-cosine wave of its x
 * and z and time, every frame.
 */
using UnityEngine;

public class Blob : MonoBehaviour
{

    private Mesh m_Mesh;

    [SerializeField] private float _Value1 = 0.14f, _Value2 = 2f, _Value3 = 1.0f;

    void Start()
    {
        m_Mesh = GetComponent<MeshFilter>( ).mesh;
    }

    void Update()
    {
        var vertices = m_Mesh.vertices;

        for( int i = 0; i < m_Mesh.vertexCount; ++i)
        {
            vertices[i] += m_Mesh.normals[i] * (Mathf.Sin( (vertices[i].x + Time.time * _Value3 )*_Value2) + Mathf.Cos((vertices[i].z + Time.time * _Value3)*_Value2) ) * _Value1;  
        }

        m_Mesh.vertices = vertices;
        // Bounds are recomputed so culling follows the moved vertices.
        m_Mesh.RecalculateBounds();
    }
}
