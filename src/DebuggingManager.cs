/*
 * Shows log lines on an in-world TextMesh. AddText appends a line, mirrors it to the Unity
 * console, trims the oldest lines to the configured limit, shows the text and schedules it to hide
 * after five seconds. Holding button two on either controller keeps the text shown, and releasing
 * it starts the same delayed hide. A single stored coroutine handle lets each show or hide request
 * cancel the pending hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class DebuggingManager : MonoBehaviour
{
  [HideInInspector]
  public static DebuggingManager instance;

  [SerializeField]
  private TextMesh m_DebugOutputText;

  private Coroutine m_HideTextCR;

  bool m_ButtonPressed;

  [SerializeField]
  VRTK_ControllerEvents m_LeftController;
  [SerializeField]
  VRTK_ControllerEvents m_RightController;

  [SerializeField]
  private int m_MaxOutputLines = 6;

  private void Awake()
  {
    instance = this;
  }

  private void OnDestroy()
  {
    instance = null;
  }

  private void Start()
  {

  }

  private void Update()
  {
    // m_ButtonPressed makes the release branch run once per press, not on every frame while the
    // text is visible.
    if (m_LeftController.buttonTwoPressed ||
        m_RightController.buttonTwoPressed)
    {
      ShowText();
      m_ButtonPressed = true;
    }
    else if (m_DebugOutputText.gameObject.activeSelf && m_ButtonPressed)
    {
      HideTextDelayed();
      m_ButtonPressed = false;
    }
  }

  public void ClearText()
  {
    m_DebugOutputText.text = string.Empty;
  }

  public void AddText(string text, bool forceOutput = false)
  {
    // Passing forceOutput as true skips trimming, so every line is kept.
    m_DebugOutputText.text += "\n";
    m_DebugOutputText.text += text;

    Debug.Log(text);

    // This will attempt to clear the stale lines with the new ones
    if (forceOutput == false)
    {
      // Example: with a limit of 6 and 8 lines after appending, two passes each remove the text up
      // to and including the first newline.
      var lineCount = m_DebugOutputText.text.Split('\n').Length;

      if (lineCount > m_MaxOutputLines)
      {
        lineCount -= m_MaxOutputLines;

        for (int i = 0; i < lineCount; i++)
        {
          int start = 0;
          int count = m_DebugOutputText.text.IndexOf('\n') + 1;

          m_DebugOutputText.text = m_DebugOutputText.text.Remove(start, count);
        }
      }
    }

    ShowText();
    HideTextDelayed();
  }

  public void ShowText()
  {
    m_DebugOutputText.gameObject.SetActive(true);

    if (m_HideTextCR != null)
    {
      StopCoroutine(m_HideTextCR);
    }
  }

  public void HideText()
  {
    m_DebugOutputText.gameObject.SetActive(false);
  }

  public void HideTextDelayed()
  {
    if (m_HideTextCR != null)
    {
      StopCoroutine(m_HideTextCR);
    }
    m_HideTextCR = StartCoroutine(CR_HideTextDelayed(5.0f));
  }

  private IEnumerator CR_HideTextDelayed(float delay)
  {
    yield return new WaitForSeconds(delay);

    HideText();
  }
}
