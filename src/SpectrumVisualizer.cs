using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns m_VisualBands bands on a ring around this object and stretches each band's line
/// vertically from a spectrum buffer.
/// </summary>
public class SpectrumVisualizer : MonoBehaviour
{
    [SerializeField]
    private GameObject m_VisualBandPrefab;
    private LineRenderer[] m_ChildLineRenderers;

    [Range(12, 254)]
    [SerializeField]
    private int m_VisualBands = 12;

    [Range(1.0f, 1000.0f)]
    [SerializeField]
    private float m_Sensitivity = 20.0f;

    [SerializeField]
    private float m_BandSpeed = 2.0f;

    [SerializeField]
    private float m_VisualWidth = 2.0f;

    [SerializeField]
    private float m_Radius = 1.0f;

    void Start()
    {
        for (int i = 0; i < m_VisualBands; i++)
        {
            // The angles are evenly spaced: with 12 bands each step is 30 degrees (PI/6 radians).
            float theta = (i * Mathf.PI * 2f) / m_VisualBands;

            Vector3 pos = new Vector3(Mathf.Cos(theta), 0.0f, Mathf.Sin(theta)) * m_Radius;

            var spawnedObject = GameObject.Instantiate(m_VisualBandPrefab, transform);
            spawnedObject.transform.position = transform.position + pos;
            // These two lines orient the band's yaw.
            spawnedObject.transform.LookAt(transform.position);
            // LookAt points the band at this object, and the half turn makes it face outward
            // instead.
            spawnedObject.transform.Rotate(Vector3.up, 180.0f);
        }

        // OPTIMZATION:
        // We will store our line renderers that the band visual has in an array so we don't fetch
        // them each frame. This will be faster. 
        List<LineRenderer> lineRenderers = new List<LineRenderer>();
        // Only children carrying a LineRenderer are kept, so this array can be shorter than
        // childCount.
        foreach (Transform c in transform)
        {
            LineRenderer lr = c.GetComponent<LineRenderer>();
            if (lr)
            {
                lineRenderers.Add(lr);
            }
        }
        m_ChildLineRenderers = lineRenderers.ToArray();
    }

    public void SetColor(Color c, bool ignoreAlpha = true)
    {
        // Recolor all the visual bands and preserves alpha
        foreach (LineRenderer lr in m_ChildLineRenderers)
        {
            Color cOut = c;
            if (ignoreAlpha)
            {
                // Keeps each band's own start alpha, and the end colour takes that alpha too.
                cOut.a = lr.startColor.a;
            }
            lr.startColor = cOut;
            lr.endColor = cOut;
        }
    }

    /// <summary>
    /// Needs buffer and m_ChildLineRenderers to hold at least childCount entries, since both are
    /// indexed by child index.
    /// </summary>
    public void UpdateVisuals(float[] buffer)
    {
        // Update all the visual bands' positions
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);

            Vector3 localScale = child.localScale;
            localScale.y = buffer[i] * m_Sensitivity;

            // Eases toward the target height. A larger m_BandSpeed or frame time closes more of
            // the gap, and Lerp clamps t at 1.
            child.localScale = Vector3.Lerp(
                child.localScale,
                localScale,
                Time.deltaTime * m_BandSpeed
            );

            float yScale = child.localScale.y;
            LineRenderer lr = m_ChildLineRenderers[i];
            // The line runs yScale above and below the child's world position, so its length is
            // twice the eased scale.
            Vector3 newP1 = child.position;
            newP1.y += yScale;
            Vector3 newP2 = child.position;
            newP2.y -= yScale;
            lr.SetPosition(0, newP1);
            lr.SetPosition(1, newP2);
        }
    }

    void Update()
    {
    }
}
