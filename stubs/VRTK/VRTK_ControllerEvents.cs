// Stand-in for VRTK's VRTK_ControllerEvents (VRTK itself cannot be had here): the state of a
// controller's buttons, which the host sets, and its velocity, measured from its transform.
using UnityEngine;

namespace VRTK
{
    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public bool buttonTwoPressed;
        public bool triggerClicked;
        // How far the trigger is pulled, 0 to 1; the host sets it.
        public float triggerAxis;

        [System.NonSerialized]
        private Vector3 m_LastPosition;
        [System.NonSerialized]
        private bool m_HasLastPosition;

        public float GetTriggerAxis()
        {
            return triggerAxis;
        }

        // The movement since the last frame's LateUpdate over the frame's time; zero before then.
        public Vector3 GetVelocity()
        {
            if (!m_HasLastPosition || Time.deltaTime <= 0f)
            {
                return Vector3.zero;
            }
            return (transform.position - m_LastPosition) / Time.deltaTime;
        }

        private void LateUpdate()
        {
            m_LastPosition = transform.position;
            m_HasLastPosition = true;
        }
    }
}
