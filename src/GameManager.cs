/*
 * Holds one scene-wide instance that hands out the controller, head and anchor transforms. It
 * starts the note manager either at once or after the splash screens finish, and spawns firefly
 * swarms when a pulse note is completed. OnCompletedPulseNote_SpawnFireFlies creates and
 * configures the flies. FireFliesSpawn then moves them outward by hand with their own behaviour
 * switched off, timed so the drift ends when the note's wait time runs out, and only then lets
 * them flock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before this object wakes and after it
	/// is destroyed.
	/// </summary>
	public static GameManager Instance = null;

	[SerializeField]
	private Transform m_LeftController;
	[SerializeField]
	private Transform m_RightController;
	[SerializeField]
	private Transform m_HeadTransform;

	[SerializeField]
	private Transform[] m_AvoidanceTransforms;

	[SerializeField]
	private Transform m_FlockAnchor;

	[SerializeField]
	private GameObject m_PulseNoteCompletedObject;
	[SerializeField]
	private int m_PulseNoteCompletedCount = 10;
	[SerializeField]
	private VRTK_ControllerEvents[] m_ControllerEvents;

	[SerializeField]
	private NoteManagerScript m_NoteManager;
	[SerializeField]
	private SplashScreenManager m_SplashScreenManager;
	[SerializeField]
	private bool m_ShowedSplashScreens;

	[Header("Fire flies spawn settings")]
	[SerializeField]
	private float m_FFUpTimeSpeedMax = 0.5f;
	[SerializeField]
	private float m_FFUpTimeSpeedMin = 0.06f;
	[SerializeField]
	private float m_FFUpTimeMax = 1f;
	[SerializeField]
	private float m_FFDownTimeSpeed = 0.05f;

	[SerializeField]
	private bool m_ShowSplashScreens = true;

    private class SwarmInfo
    {
        public SwarmBehaviour[] swarm;
        public Vector3[] dir;
        public float[] speed;
        public Coroutine coroutine;
    }

    private Dictionary<BaseNoteScript, SwarmInfo> m_SpawnedSwarms = new Dictionary<BaseNoteScript, SwarmInfo>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public GameObject GetPulseNoteCompletedObject()
	{
		return m_PulseNoteCompletedObject;
	}

	public Transform GetAnchor()
	{
		return m_FlockAnchor;
	}

	public Transform LeftController
	{
		get { return m_LeftController; }
	}
	public Transform RightController
	{
		get { return m_RightController; }
	}
	public Transform HeadCamera
	{
		get { return m_HeadTransform; }
	}

	/// <summary>
	/// With splash screens on, note setup waits for the splash-complete callback, so notes are only
	/// spawned after the screens end.
	/// </summary>
	void Start()
	{
		if (!m_ShowSplashScreens)
			InitNoteManager();
		else
		{
			m_SplashScreenManager.RegisterOnSplashScreenCompleteEvent(InitNoteManager);
			m_SplashScreenManager.StartSplashScreens();
		}
	}

	private void InitNoteManager()
	{
		m_NoteManager.InitManager();
	}

	void Update()
	{
		// Space starts the splash screens once per run; the flag stops it restarting them on every
		// frame the key stays down.
		if (Input.GetKey(KeyCode.Space) && !m_ShowedSplashScreens)
		{
			m_ShowedSplashScreens = true;
			m_SplashScreenManager.StartSplashScreens();
		}		
	}

	/// <summary>
	/// An instantiated object without a SwarmBehaviour is still created, but it is left out of the
	/// returned array and of the motion coroutine.
	/// </summary>
	public SwarmBehaviour[] OnCompletedPulseNote_SpawnFireFlies(BaseNoteScript bns)
	{
		List<SwarmBehaviour> spawned = new List<SwarmBehaviour>();
		for (int i = 0; i < m_PulseNoteCompletedCount; ++i)
		{
			GameObject go = GameObject.Instantiate(m_PulseNoteCompletedObject, bns.transform.position, Quaternion.identity);
			SwarmBehaviour isb = go.GetComponent<SwarmBehaviour>();
			if (isb)
			{
				isb.SetAnchor(m_FlockAnchor.transform);
				isb.SetControllers(new Transform[] { m_LeftController, m_RightController, m_HeadTransform });
				isb.SetAvoidanceTransforms(m_AvoidanceTransforms);
				spawned.Add(isb);
			}
		}

		StartCoroutine(FireFliesSpawn(spawned.ToArray(), bns.SyncType, bns));

		// A second ToArray call, so the caller gets a separate array holding the same components
		// the coroutine moves.
		return spawned.ToArray();
	}
	
	IEnumerator FireFliesSpawn(SwarmBehaviour[] swarm, SYNC_TYPE sync, BaseNoteScript bns)
	{
		float t = 0f;

		List<Vector3> ffDirection = new List<Vector3>();
		List<float> ffSpeed = new List<float>();
		foreach (SwarmBehaviour sb in swarm)
		{
			// Flocking is off while the flies are pushed by hand; each fly gets a random unit
			// direction and a speed between the min and max settings.
			sb.enabled = false;
			ffDirection.Add(Random.insideUnitSphere.normalized);
			ffSpeed.Add(Random.Range(m_FFUpTimeSpeedMin, m_FFUpTimeSpeedMax));
		}

		float waitTimeToPlay = bns.GetWaitTimeToPlay();

		float upTime = 0f;
		float downTime = 0f;

		// The outward push lasts at most m_FFUpTimeMax and the slowdown fills the rest of the
		// wait: a wait of 2.5 with max 1 gives up 1 and down 1.5, while a wait of 0.4 gives up 0.4
		// and down 0.
		if (waitTimeToPlay <= m_FFUpTimeMax)
		{
			upTime = waitTimeToPlay;
			downTime = 0f;
		}
		else
		{
			upTime = m_FFUpTimeMax;
			downTime = waitTimeToPlay - m_FFUpTimeMax;
		}

		// The <= test runs at least one frame even when upTime is 0.
		while (t <= upTime)
		{
			t += Time.deltaTime;
			for (int i = 0; i < swarm.Length; ++i)
			{
				SwarmBehaviour sb = swarm[i];
				Vector3 dir = ffDirection[i];

				sb.transform.position += dir * Time.deltaTime * ffSpeed[i];
			}
			yield return null;
		}

		t = 0f;
		while (t < downTime)
		{
			t += Time.deltaTime;
			for (int i = 0; i < swarm.Length; ++i)
			{
				SwarmBehaviour sb = swarm[i];
				Vector3 dir = ffDirection[i];

				// The flies reach the down speed at the end of downTime.
				sb.transform.position += dir * Time.deltaTime * Mathf.Lerp(ffSpeed[i], m_FFDownTimeSpeed, t / downTime);
			}
			yield return null;
		}

		foreach (SwarmBehaviour sb in swarm)
			sb.enabled = true;

		yield return null;
	}
}
