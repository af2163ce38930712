/*
 * Connects one piano key's state to its game object: controller-light triggers and VRTK touches
 * press and release it, Update ticks the key, and a coroutine turns a lasting press into HELD.
 */
using System.Collections;
using UnityEngine;
using VRTK;

[RequireComponent(typeof(VRTK_InteractableObject))]
public class SoloModeKey : MonoBehaviour
{
	public Key key;

	public float volumeDefault;

	private VRTK_InteractableObject m_VRTKInteractableObject;
	private Coroutine m_OnHoldCR;

	void Awake()
	{
		m_VRTKInteractableObject = GetComponent<VRTK_InteractableObject>();
		m_VRTKInteractableObject.InteractableObjectTouched += new InteractableObjectEventHandler(InterObjectTouched);
		m_VRTKInteractableObject.InteractableObjectUntouched += new InteractableObjectEventHandler(InterObjectUntouched);
	}

	// Use this for initialization
	void Start ()
	{
		// The default volume is set after Init, so Init still sees the key's earlier value.
		key.Init(this);
		key.m_VolumeDefault = volumeDefault;
		m_OnHoldCR = StartCoroutine(OnHoldDetector());
	}
	
	// Update is called once per frame
	void Update ()
	{
		key.Update();
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<ControllerLight>())
		{
			key.GoToState(Key.KEY_STATE.PRESSED);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.GetComponent<ControllerLight>())
		{
			key.GoToState(Key.KEY_STATE.RELEASED);
		}
	}

	private void InterObjectTouched(object sender, InteractableObjectEventArgs e)
	{
		key.GoToState(Key.KEY_STATE.PRESSED);
	}

	private void InterObjectUntouched(object sender, InteractableObjectEventArgs e)
	{
		key.GoToState(Key.KEY_STATE.RELEASED);
	}

	/// <summary>
	/// Waits a frame, and if the key is pressed waits one more; if it is still pressed then, it
	/// becomes HELD, so a press that lasts about two frames counts as a hold.
	/// </summary>
	private IEnumerator OnHoldDetector()
	{
		while (true)
		{
			yield return null;
			if (key.State == Key.KEY_STATE.PRESSED)
				yield return null;
			if (key.State == Key.KEY_STATE.PRESSED)
				key.GoToState(Key.KEY_STATE.HELD);
		}
	}
}
