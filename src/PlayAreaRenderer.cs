/*
 * Draws a horizontal ring with a LineRenderer and spawns two rings of volumetric light objects
 * from a prefab, which then keep swaying. Start builds the ring, creates the lights and switches
 * them off. While movement is enabled, Update's MoveLights steps every LightMov toward a random
 * aim point near its rest target. The public methods toggle the lights' Light components, and
 * switch between swaying and resting on the rest targets.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayAreaRenderer : MonoBehaviour
{
    [SerializeField] private int mPrecision;
    [SerializeField] private float mRadius;
    [SerializeField] private float mHeight;
    [SerializeField] private float mTopLightCount;
    [SerializeField] private float mTopLightsHeight;
    [SerializeField] private float mTopLightRadius;
    [SerializeField] private float mBottomLightCount;
    [SerializeField] private float mBottomLightsHeight;
    [SerializeField] private float mBottomLightRadius;
    [SerializeField] private GameObject mVolumetricLightPrefab;
    private List<LightMov> BottomVolumetricLights = new List<LightMov>();
    private List<LightMov> TopVolumetricLights = new List<LightMov>();
    /// <summary>
    /// Movement starts enabled, so lights sway from the first frame even though they begin switched
    /// off.
    /// </summary>
    private bool mLightsMoving = true;

    public void SetLightsOff()
    {
        for(int i = 0; i < BottomVolumetricLights.Count; ++i)
        {
            BottomVolumetricLights[i].mObject.GetComponent<Light>().enabled = false;
        }

        for (int i = 0; i < TopVolumetricLights.Count; ++i)
        {
            TopVolumetricLights[i].mObject.GetComponent<Light>().enabled = false;
        }
    }

    public void SetLightsOn()
    {
        for (int i = 0; i < BottomVolumetricLights.Count; ++i)
        {
            BottomVolumetricLights[i].mObject.GetComponent<Light>().enabled = true;
        }

        for (int i = 0; i < TopVolumetricLights.Count; ++i)
        {
            TopVolumetricLights[i].mObject.GetComponent<Light>().enabled = true;
        }
    }

    public void SetLightsMoving()
    {
        mLightsMoving = true;
    }

    public void SetLightsStatic()
    {
        // Clearing the flag stops MoveLights, and ResetPosition points each light back at its rest
        // target.
        mLightsMoving = false;
        for (int i = 0; i < BottomVolumetricLights.Count; ++i)
        {
            BottomVolumetricLights[i].ResetPosition();
        }

        for (int i = 0; i < TopVolumetricLights.Count; ++i)
        {
            TopVolumetricLights[i].ResetPosition();
        }
    }

    //Create all the volumetric lights
    private void CreateVolumetricLights()
    {
        if (mBottomLightCount > 0)
        {
            float factor = 360.0f / mBottomLightCount;
            // A count of N gives N lights, 360 / N degrees apart; a non-integer count rounds up.
            for (int i = 0; i < mBottomLightCount; i++)
            {
                float angle = i * factor;
                LightMov mLight = new LightMov();
                mLight.mObject = Instantiate(mVolumetricLightPrefab);
                float rad = Mathf.Deg2Rad * angle;
                Vector3 pos = new Vector3(Mathf.Cos(rad), 0, Mathf.Sin(rad));
                // Bottom lights sit on a circle of mBottomLightRadius at height
                // mBottomLightsHeight.
                mLight.mObject.transform.position = new Vector3(pos.x * mBottomLightRadius, mBottomLightsHeight, pos.z * mBottomLightRadius);
                // The rest target lies on the ray from the world origin through the light, five
                // times as far out, so each bottom light aims directly away from the origin.
                mLight.mPosition = mLight.mObject.transform.position * 5.0f;
                mLight.mObject.transform.LookAt(mLight.mPosition);
                // Init must follow setting mPosition, since it seeds the first sweep target from
                // it.
                mLight.Init();
                BottomVolumetricLights.Add(mLight);
            }
        }

        if (mTopLightCount > 0)
        {
            float factor = 360.0f / mTopLightCount;
            for (int i = 0; i < mTopLightCount; i++)
            {
                float angle = i * factor;
                LightMov mLight = new LightMov();
                mLight.mObject = Instantiate(mVolumetricLightPrefab);
                float rad = Mathf.Deg2Rad * angle;
                Vector3 pos = new Vector3(Mathf.Cos(rad), 0, Mathf.Sin(rad));
                mLight.mObject.transform.position = new Vector3(pos.x * mTopLightRadius, mTopLightsHeight, pos.z * mTopLightRadius);
                // All top lights aim at one shared point on the vertical axis, one unit below the
                // ring height mHeight.
                mLight.mPosition = new Vector3(0, mHeight-1, 0);
                mLight.mObject.transform.LookAt(mLight.mPosition);
                mLight.Init();
                TopVolumetricLights.Add(mLight);
            }
        }
    }

    private void MoveLights()
    {
        if (!mLightsMoving)
        {
            return;
        }
        for (int i = 0; i < BottomVolumetricLights.Count; ++i)
        {
            BottomVolumetricLights[i].Move();
        }
        for (int i = 0; i < TopVolumetricLights.Count; ++i)
        {
            TopVolumetricLights[i].Move();
        }
    }

    // Use this for initialization
    void Start ()
    {
        ////Create the LineRendererCircle
        LineRenderer mLineRenderer = this.GetComponent<LineRenderer>();
        // Two extra positions repeat the first two circle points, so the line closes and runs one
        // segment past its start; with mPrecision 4 there are 6 positions, 0 to 3 on the circle,
        // then copies of points 0 and 1.
        mLineRenderer.positionCount = mPrecision + 2;

        for (int i = 0; i < mPrecision; i++)
        {
            float circ = (i * Mathf.PI * 2.0f) / mPrecision;
            Vector3 circPointPos = new Vector3(Mathf.Cos(circ) * mRadius, mHeight, Mathf.Sin(circ) * mRadius);
            mLineRenderer.SetPosition(i, circPointPos);
        }
        mLineRenderer.SetPosition(mPrecision, mLineRenderer.GetPosition(0));
        mLineRenderer.SetPosition(mPrecision + 1, mLineRenderer.GetPosition(1));

        ////Create the Volumetric Lights
        CreateVolumetricLights();
        // Lights are created switched off, and SetLightsOn enables them.
        SetLightsOff();
    }
	
	// Update is called once per frame
	void Update ()
    {
        MoveLights();
    }

    /// <summary>
    /// Holds one light's sway state: mPosition is its rest target, mCurrent and mRandom are the
    /// start and end of the current sweep, and t is the sweep's progress.
    /// </summary>
    public class LightMov
    {
        public GameObject mObject;
        public Vector3 mPosition;
        private Vector3 mCurrent;
        private Vector3 mRandom;
        private bool mGoingToRandom = false;
        /// <summary>
        /// t starts at 1 so the first Move call immediately picks a fresh random target.
        /// </summary>
        private float t = 1.0f;
        private float mSpeed = 1.0f;

        public void Init()
        {
            mRandom = mPosition;
        }

        public void ResetPosition( )
        {
            t = 1.0f;
            mSpeed = 1.0f;
            mGoingToRandom = false;
            mRandom = mPosition;
            mObject.transform.LookAt(mPosition);
        }

        public void Move()
        {
            if (t >= 1.0f )
            {
                t = 0;
                mCurrent = mRandom;
                // The new aim point is the rest target plus a random offset of up to 0.75 on each
                // axis; a speed between 0.5 and 1 makes each sweep last between 1 and 2 seconds.
                mRandom = mPosition + (new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)) * .75f);
                mSpeed = Random.Range(0.5f, 1f);
            }
            // The aim swings from the previous target to the new one by spherical interpolation
            // eased with SmoothStep.
            mObject.transform.LookAt(Vector3.Slerp(mCurrent, mRandom, Mathf.SmoothStep(0, 1, t)));
            t += Time.deltaTime * mSpeed;
        }
    }
}
