/*
 * Spawns one prefab per configured key and arranges the keys on an arc around this object. While a
 * solo set runs, it cycles the keys' press clips through the piano key sets, holding each set for
 * its beat count from the shared beat manager. Stopping restores the first set and hides the
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoloModeManager : MonoBehaviour
{
	[Serializable]
	public class PianokeySet
	{
		public AudioClip[] clips;
		public int beatDuration;
	}

	[Serializable]
	private class KeyObject
	{
		public GameObject go;
		public SoloModeKey soloModeKey;
	}

	public static SoloModeManager instance;

	public bool m_OnStartEnabledManager;

	[SerializeField]
	private GameObject m_KeyObjectPrefab;

	[SerializeField]
	private float m_VolumeDefault = 0.9f;

	[SerializeField]
	private float m_KeyDist = 0.05f;
	[SerializeField]
	private float m_Radius = 1f;
	[SerializeField]
	private Vector2 m_RotationOffset;

	[SerializeField]
	private Key[] m_Keys;
	[SerializeField]
	private PianokeySet[] m_PianoKeySets;
	private Coroutine m_SoloSetCR;

	private List<KeyObject> m_KeyObjects = new List<KeyObject>();

	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		// reposition keys horizontaly going from left to right alphabetically, keys without audio are set last
		Array.Sort(m_Keys, delegate(Key lhs, Key rhs)
		{
			// Keys that are null or have no audio compare equal to each other and sort after every
			// key with audio; keys with audio are ordered by clip name.
			if (lhs == null || lhs.m_Audio == null)
				return (rhs == null || rhs.m_Audio == null) ? 0 : 1;
			if (rhs == null || rhs.m_Audio == null)
				return -1;
			return lhs.m_Audio.name.CompareTo(rhs.m_Audio.name);
		});

		// spawn prefabs
		foreach (var key in m_Keys)
		{
			// Null keys, sorted to the end, get no object.
			if (key == null)
				continue;
			KeyObject ko = new KeyObject();

			ko.go = Instantiate(m_KeyObjectPrefab);
			ko.go.transform.parent = transform;
			SoloModeKey soloModeKey = ko.go.GetComponent<SoloModeKey>();
			if (soloModeKey)
			{
				soloModeKey.key = key;
				ko.soloModeKey = soloModeKey;
				ko.soloModeKey.volumeDefault = m_VolumeDefault;
			}

			m_KeyObjects.Add(ko);
		}

		AlignKeys();

		gameObject.SetActive(m_OnStartEnabledManager);
	}

	private void MakePianoSetCurret(PianokeySet newset)
	{
		// Clip i goes to key object i, stopping at whichever list is shorter; a key without audio
		// is skipped but still uses up its clip.
		int numKeys = Mathf.Min(newset.clips.Length, m_KeyObjects.Count);
		for (int i = 0; i < numKeys; ++i)
			if (m_KeyObjects[i].soloModeKey.key.m_Audio != null)
				m_KeyObjects[i].soloModeKey.key.m_Audio.onPressClip = newset.clips[i];
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	private void AlignKeys()
	{
		Vector3 center = transform.position;

		float rotatation = 0f;
		// move into place
		foreach (var key in m_KeyObjects)
		{
			// Angles step by m_KeyDist radians, starting one step past the offset: with 0.05 and
			// offset 0, three keys sit at 0.05, 0.10 and 0.15 on a circle of m_Radius in the XZ
			// plane.
			rotatation += m_KeyDist;
			Vector3 newPos = Vector3.zero;
			newPos.x = Mathf.Cos(rotatation + m_RotationOffset.x);
			newPos.z = Mathf.Sin(rotatation + m_RotationOffset.x);
			newPos = newPos.normalized * m_Radius;
			key.go.transform.position = newPos + center;
		}
	}

	/// <summary>
	/// Until Start fills m_KeyObjects, this moves nothing.
	/// </summary>
	void OnValidate()
	{
		AlignKeys();
	}

	public void StartSoloSet()
	{
		// An active manager whose set coroutine has already been started is left as it is.
		if(gameObject.activeSelf && m_SoloSetCR != null)
		{
			return;
		}
		gameObject.SetActive(true);
		if(m_SoloSetCR != null)
		{
			StopCoroutine(m_SoloSetCR);
		}
			m_SoloSetCR = StartCoroutine(SoloSetCoroutine());
	}

	public void StopSoloSet()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		if (m_SoloSetCR != null)
			StopCoroutine(m_SoloSetCR);
		if(m_PianoKeySets.Length > 0)
			MakePianoSetCurret(m_PianoKeySets[0]);
		gameObject.SetActive(false);
	}

	private IEnumerator SoloSetCoroutine()
	{
		// Cycles through the sets forever; with no sets it ends at once.
		while(m_PianoKeySets.Length > 0)
		{
			foreach(var set in m_PianoKeySets)
			{
				Debug.Log("Solo mode Set changed");
				
				MakePianoSetCurret(set);

				// Each set lasts beatDuration beats from when it begins: starting at beat 40 with
				// a duration of 8, the wait ends at beat 48.
				int beatExpected = BPMManager.Instance.CurrentBeat + set.beatDuration;
				Debug.Log("Current beat: " + BPMManager.Instance.CurrentBeat + ", End Beat: " + beatExpected);
				yield return WaitTillSetDoneCoroutine(beatExpected);
			}
		}
	}
	private IEnumerator WaitTillSetDoneCoroutine(int expectedBeatEnd)
	{
		while(BPMManager.Instance.CurrentBeat < expectedBeatEnd)
		{
			yield return null;
		}
	}
}
