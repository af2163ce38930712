/*
 * Builds a sampled sine, cosine or spiral curve in the XY plane, offsets it by StartPos, rotates
 * it by the Euler angles in Rotation about the world origin, and passes the result to the
 * LineRenderer. The curve is rebuilt in Start and again on every inspector change through
 * OnValidate, and GetPoints exposes the last array built. Update scrolls the line's texture
 * continuously.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class StreakNodeCreator : MonoBehaviour {

    [SerializeField]
    private Vector3 StartPos;
    [SerializeField]
    Vector3 Rotation;
    [SerializeField]
    string Filename;
    Vector3[] points;


    Vector2 uvAnimationRate = new Vector2(-0.25f, 0.0f);
    Vector2 uvOffset = Vector2.zero;
    string textureName = "_MainTex";

    const float TIMESTEP = 0.01f;
    const float TWOPI = 2 * Mathf.PI;
    LineRenderer lineRenderer;
    enum GRAPHSHAPE
    {
        SINE,
        COSINE,
        SPIRAL
    }

    [SerializeField]
    GRAPHSHAPE shape;

    [SerializeField]
    float Amplitude = 0.5f;

    [SerializeField]
    float Period = 1.0f;
    [SerializeField]
    public float JalranoUnit = 1.0f;

    public Vector3[] GetPoints
    {
        get
        {
            return points;
        }
    }

    public string GetFilename
    {
        get
        {
            return Filename;
        }
    }

    void CreateCurve()
    {
        //switch statement for set shape
        switch (shape)
        {
            case GRAPHSHAPE.SINE:
                CreateSine();
                break;
            case GRAPHSHAPE.COSINE:
                CreateCosine();
                break;
            case GRAPHSHAPE.SPIRAL:
                CreateSpiral();
                break;
            default:
                break;
        }

        //rotate these points about a point for orientation

        Quaternion quat = Quaternion.Euler(Rotation.x, Rotation.y, Rotation.z);
        // The offset is added before the rotation, so StartPos is rotated too: with Rotation
        // (0,0,90), StartPos (1,0,0) and a sample at the origin, the point lands at (0,1,0).
        Matrix4x4 M = Matrix4x4.Rotate(quat);


        for (int i = 0; i < points.Length; ++i)
        {
            points[i] = M * (StartPos + points[i]);
        }

        lineRenderer.positionCount = points.Length;
        lineRenderer.SetPositions(points);
    }

    void CreateSine()
    {
        List<Vector3> patharray = new List<Vector3>();

        float x = 0.0f;
        // Gives roughly 101 samples across x from 0 to 1; the exact count depends on float
        // rounding of the repeated 0.01 additions.
        while (x <= 1.0f)
        {
            Vector3 E;

            E.x = x;
            // Period is the number of full waves over x from 0 to 1, so Period 2 with Amplitude
            // 0.5 gives two crests of height 0.5.
            E.y = Amplitude * Mathf.Sin(Period * TWOPI * x);
            E.z = 0.0f;

            x += TIMESTEP;
            patharray.Add(E);
        }
        points = patharray.ToArray();
    }

    void CreateCosine()
    {
        List<Vector3> patharray = new List<Vector3>();

        float x = 0.0f;
        while (x <= 1.0f)
        {
            Vector3 E;

            E.x = x;
            E.y = Amplitude * Mathf.Cos(Period * TWOPI * x);
            E.z = 0.0f;
            x += TIMESTEP;
            patharray.Add(E);
        }

        points = patharray.ToArray();
    }

    void CreateSpiral()
    {
        List<Vector3> patharray = new List<Vector3>();

        float x = 0.0f;
        while (x <= 1.0f)
        {
            Vector3 E;

            // The radius grows linearly from 0 to Amplitude while the angle sweeps Period + 0.5
            // turns; with Period 1 the curve makes 1.5 turns and ends at (-Amplitude, 0).
            E.x = Amplitude * x * Mathf.Cos((Period + 0.5f) * TWOPI * x);
            E.y = Amplitude * x * Mathf.Sin((Period + 0.5f) * TWOPI * x);
            E.z = 0.0f;

            x += TIMESTEP;
            patharray.Add(E);
        }
        points = patharray.ToArray();
    }

    void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }
    void OnValidate()
    {
        // Fetches the renderer here because OnValidate can run in the editor before Awake.
        lineRenderer = GetComponent<LineRenderer>();
        CreateCurve();
    }
    // Use this for initialization
    void Start () {
        CreateCurve();
    }

    // Update is called once per frame
    void Update()
    {
        // Scrolls at the full rate, -0.25 U per second, twice as fast as StreakNode's line.
        uvOffset += (uvAnimationRate * Time.deltaTime);


        lineRenderer.material.SetTextureOffset(textureName, uvOffset);
    }
}
