/*
 * Shows the name of the assigned note representation on a TextMesh while a VRTK controller touches
 * this object, and clears it when the touch ends. Each frame the label turns toward the head
 * camera, rotates by an offset and moves to this object's position plus an offset.
 */
using UnityEngine;
using VRTK;

[RequireComponent(typeof(VRTK_InteractableObject))]
public class PulseNoteMGPreview : MonoBehaviour
{
  [SerializeField]
  private GameObject m_NoteRepresentation;
  [SerializeField]
  private TextMesh m_TextMesh;
  [SerializeField]
  private Vector3 m_RotateOffset;
  [SerializeField]
  private Vector3 m_TranslateOffset;

  private VRTK_InteractableObject m_VRTKInteractableObject;

  private Coroutine m_ShowTextCR;
  private bool m_ShowingText;

  [SerializeField]
  private float m_DebugTextDuration = 5.0f;

  void Awake()
  {
    // Fetched in Awake so that Start can subscribe to its touch events; RequireComponent makes
    // sure the component exists.
    m_VRTKInteractableObject = GetComponent<VRTK_InteractableObject>();
  }

  // Use this for initialization
  void Start ()
  {
      m_VRTKInteractableObject.InteractableObjectTouched += OnControllerTouch;
      m_VRTKInteractableObject.InteractableObjectUntouched += OnControllerUntouched;
  }

  // Update is called once per frame
  void Update ()
  {
      m_TextMesh.transform.LookAt(GameManager.Instance.HeadCamera);
      m_TextMesh.transform.Rotate(m_RotateOffset);
      // The position is set first and localPosition is then shifted, so m_TranslateOffset is
      // applied in the space of the TextMesh's parent.
      m_TextMesh.transform.position = this.transform.position;
      m_TextMesh.transform.localPosition += m_TranslateOffset;
  }

  private void OnControllerTouch(object sender, InteractableObjectEventArgs e)
  {
      m_TextMesh.text = m_NoteRepresentation.name;
  }

  private void OnControllerUntouched(object send, InteractableObjectEventArgs e)
  {
      m_TextMesh.text = string.Empty;
  }
}
