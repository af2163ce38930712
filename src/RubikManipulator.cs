/*
 * Holds inspector settings for a cube of child objects split into diagonal, cross and center
 * groups, with separate size, distance, pulse, rotation and push parameters, and a flag set that
 * picks the rotation modes. The only derived value shown is PulseSpeed, which turns the
 * millisecond pulse setting into seconds. Each scale or pulse coroutine has its own handle field,
 * so one group's coroutine can be stopped with StopCoroutine without touching the others.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RubikManipulator : MonoBehaviour
{

    /// <summary>
    /// Flags start at bit 1, so neither 0 nor 1 matches a named member, and modes combine with
    /// bitwise OR; for example ROTATE_X | ROTATE_MID is 2 | 16 = 18.
    /// </summary>
    [System.Flags]
    public enum ROTATION_TYPE
    {
        ROTATE_X = (1 << 1),
        ROTATE_Y = (1 << 2),
        ROTATE_RAND = (1 << 3),
        ROTATE_MID = (1 << 4),
        SHUFFLE_MID = (1 << 5),
        SHUFFLE_DIAGONALS = (1 << 6)
    }


    [SerializeField] private Mesh m_Mesh;
    [SerializeField] private GameObject m_TransformRoot;

    public Transform m_Pusher;

    private Transform[] m_ChildrenTransforms;
    private MeshFilter[] m_ChildrenMeshFilters;

    private Transform[] m_Diagonals;
    private Transform[] m_Crosses;
    private Transform m_Center;

    /// <summary>
    /// One handle per running coroutine, kept so a new pulse or scale can replace the old one
    /// independently of the other groups.
    /// </summary>
    private Coroutine m_LerpScaleCR;
    private Coroutine m_PulseDiagonalsCR;
    private Coroutine m_PulseCrossesCR;
    private Coroutine m_PulseCenterCR;

    [Header("Cube settings")]
    [SerializeField] private float m_CubeDistance = 1.5f;
    [SerializeField] private float m_CrossSize = 1.0f;
    [SerializeField] private float m_DiagonalSize = 1.0f;
    [SerializeField] private float m_CenterSize = 1.0f;

    [SerializeField] private float m_DiagonalDist = 1.0f;
    [SerializeField] private float m_CrossDist = 1.0f;

    [Header("Pulse Settings")]
    [Range(10, 1000), Tooltip("In miliseconds"), SerializeField] private float m_PulseSpeed = 1.0f;
    [SerializeField] private float m_PulseScale = 2.0f;
    [SerializeField] private float m_PulseWait = 1.0f;

    [Header("Rotation Settings")]
    [SerializeField, BitMask(typeof(RubikManipulator.ROTATION_TYPE))] private ROTATION_TYPE m_RotationType = ROTATION_TYPE.ROTATE_X;
    [SerializeField] private float m_RotationSpeed = 1.0f;
    private Vector3 m_DiagonalRotationAxis = Vector3.up;
    private Vector3[] m_CrossRotationAxis;
    private static readonly float[] flip = { -1.0f, 0.0f, 1.0f };

    [Header("Push settings")]
    [SerializeField] private float m_PushStrength = 1.0f;
    [SerializeField] private bool m_CanPush = true;
    [SerializeField] private float m_PushRange = 1.0f;




    /// <summary>
    /// Divides the stored milliseconds by 1000, so a slider value of 250 gives 0.25 seconds.
    /// </summary>
    public float PulseSpeed
    {
        get { return m_PulseSpeed / 1000.0f; }
    }

    void Start()
    {
      
    }

    void GenerateRenderers()
    {

    }

    IEnumerator DebugCR()
    {
        yield return null;
    }

    void OnBeat()
    {

    }


    private void GetChildrenReferences()
    {

    }

    private void RotationUpdate()
    {

    }

    private void PushForceUpdate()
    {

    }


    void Update()
    {

    }


    IEnumerator LerpScaleCR(Vector3 oldScale, Vector3 newScale, Transform[] objects)
    {
        yield return null;
    }

    public void PulseDiagonals()
    {

    }

    public void PulseCrosses()
    {

    }

    public void PulseCenter()
    {

    }

    IEnumerator PulseCR(Transform[] objects, float objectSize)
    {
        yield return null;
    }

    

    void OnValidate()
    {

    }
}
