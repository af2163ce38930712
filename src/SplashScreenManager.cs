using System.Collections;
using UnityEngine;

using UnityEngine.Events;



public class SplashScreenManager : MonoBehaviour {
	// Singleton.
	public static SplashScreenManager instance;

	// Splash screens.
	[Header("Splash screen objects")]
	[SerializeField]
	private GameObject m_MirerelLogoObject;
	[SerializeField]
	private GameObject m_FenteRixLogoObject;
	[SerializeField]
	private GameObject m_CreditsObject;
	private Material m_MirerelLogoMat;
	private Material m_FenteRixMat;
	private Material m_CreditsMat;
	private Color m_MirerelLogoColor;
	private Color m_FenteRixColor;
	private Color m_CreditsColor;
	[Header("Splash screens timing")]
	[SerializeField]
	private float m_WarmUpTime = 1.0f;
	[SerializeField]
	private float m_FadeInTime = 0.5f;
	[SerializeField]
	private float m_FadeOutTime = 0.5f;
	[SerializeField]
	private float m_StayTime = 1.0f;
	[SerializeField]
	private float m_PauseBetweenSplashTime = 0.25f;
	private Coroutine m_MainSplashScreenCR;

	private bool m_StartSplashScreens;

	[System.Serializable]
	public class OnSplashScreensComplete : UnityEvent {

	}
	
	OnSplashScreensComplete m_OnSplashScreensComplete = new OnSplashScreensComplete();

	void Awake() {
		// Renderer.material makes a per-object material copy, so fading one screen never changes
		// other objects that share the source material.
		m_MirerelLogoMat = m_MirerelLogoObject.GetComponent<Renderer>().material;
		m_FenteRixMat = m_FenteRixLogoObject.GetComponent<Renderer>().material;
		m_CreditsMat = m_CreditsObject.GetComponent<Renderer>().material;

		instance = this;
	}

	// Use this for initialization
	void Start () {
		// The authored colours are captured in Start, after Awake has cached the materials and
		// before HideAllScreens zeroes them; reversing that order would make every fade target
		// transparent black.
		m_MirerelLogoColor = m_MirerelLogoMat.color;
		m_FenteRixColor = m_FenteRixMat.color;
		m_CreditsColor = m_CreditsMat.color;

		HideAllScreens();
	}

	// Turns all screens off, their transparency to 0.
	void HideAllScreens() {
		m_MirerelLogoMat.color = Color.clear;
		m_FenteRixMat.color = Color.clear;
		m_CreditsMat.color = Color.clear;
	}

	/// <summary>
	/// Frame-driven lerp that ends on endColor. A zero or negative duration sets endColor at once.
	/// </summary>
	IEnumerator LerpMaterialColorCoroutine(Material material, Color startColor, Color endColor, float duration) {
		float progress = 0;
		while(progress < duration) {
			material.color = Color.Lerp(startColor, endColor, progress/duration);
			progress += Time.deltaTime;
			yield return null;
		}
		material.color = endColor;
	}

	// Updates tranparency values based on the progress of this coroutine.
	IEnumerator UpdateSplashScreen(Material splashScreenMat, Color originalColor) {
		// Fade in.
		yield return LerpMaterialColorCoroutine(splashScreenMat, Color.clear, originalColor, m_FadeInTime);
		// Stay.
		yield return new WaitForSeconds(m_StayTime);
		// Fade out.
		yield return LerpMaterialColorCoroutine(splashScreenMat, originalColor, Color.clear, m_FadeOutTime);
		// Pause in between.
		yield return new WaitForSeconds(m_PauseBetweenSplashTime);
	}

	/// <summary>
	/// Shows the two logo screens one after the other, then fires the completion event. Each screen
	/// takes fade in + stay + fade out + pause, which is 2.25 s with the defaults, after a 1 s
	/// warm-up.
	/// </summary>
	IEnumerator MainSplashScreenCoroutine() {
		// Warm up.
		yield return new WaitForSeconds(m_WarmUpTime);
		yield return UpdateSplashScreen(m_MirerelLogoMat, m_MirerelLogoColor);
		yield return UpdateSplashScreen(m_FenteRixMat, m_FenteRixColor);

		m_OnSplashScreensComplete.Invoke();
	}

	/// <summary>
	/// Credits wait until the given audio stops or is destroyed; with a null source they start
	/// after the warm-up alone.
	/// </summary>
	IEnumerator MainCreditsCoroutine(AudioSource audioSource) {
		// Wait for audio to finish playing.
		while (audioSource && audioSource.isPlaying) {
			yield return null;
		}

		// Warm up.
		yield return new WaitForSeconds(m_WarmUpTime);
		// Credits fade in and out over a fixed 3 s and hold for five times m_StayTime, which is 5
		// s with the defaults.
		yield return StartCoroutine(LerpMaterialColorCoroutine(m_CreditsMat, Color.clear, m_CreditsColor, 3.0f));
		yield return new WaitForSeconds(m_StayTime * 5.0f);
		yield return StartCoroutine(LerpMaterialColorCoroutine(m_CreditsMat, m_CreditsColor, Color.clear, 3.0f));
	}

	// Let the coroutine start consistently in Update(), to avoid possible errors from accidentally running
	// while being instanced.
	public void StartSplashScreens() {
		m_StartSplashScreens = true;
	}

	/// <summary>
	/// Clears the flag first, so a single request starts exactly one run, and a new request
	/// restarts the sequence from the beginning.
	/// </summary>
	void StartSplashScreensInternal() {
		m_StartSplashScreens = false;
		// Make sure no instance of coroutine is running.
		if (m_MainSplashScreenCR != null) {
			StopCoroutine(m_MainSplashScreenCR);
		}
		m_MainSplashScreenCR = StartCoroutine(MainSplashScreenCoroutine());
	}

	/// <summary>
	/// Unlike the splash screens, each call starts another credits run, so overlapping calls drive
	/// the same material at the same time.
	/// </summary>
	public void StartCreditScreens(AudioSource audioSource = null) {
		StartCoroutine(MainCreditsCoroutine(audioSource));
	}

	public void RegisterOnSplashScreenCompleteEvent(UnityAction callback) {
		m_OnSplashScreensComplete.AddListener(callback);
	}

	public void RemoveOnSplashScreenCompletedEvent(UnityAction callback) {
		m_OnSplashScreensComplete.RemoveListener(callback);
	}

	void OnDestroy() {
		// Make sure the instance isn't referenced anymore.
		instance = null;
	}

	// Update is called once per frame.
	void Update () {
		if (m_StartSplashScreens) {
			StartSplashScreensInternal();
		}
	}
}
