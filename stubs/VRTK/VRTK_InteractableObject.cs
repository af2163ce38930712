// Stand-in for VRTK's VRTK_InteractableObject (VRTK itself cannot be had here): an object a
// controller can touch and use. The host raises the events through the On... methods.
using UnityEngine;

namespace VRTK
{
    public struct InteractableObjectEventArgs
    {
        // The controller's GameObject.
        public GameObject interactingObject;
    }

    public delegate void InteractableObjectEventHandler(object sender, InteractableObjectEventArgs e);

    public class VRTK_InteractableObject : MonoBehaviour
    {
        public event InteractableObjectEventHandler InteractableObjectTouched;
        public event InteractableObjectEventHandler InteractableObjectUntouched;
        public event InteractableObjectEventHandler InteractableObjectUsed;
        public event InteractableObjectEventHandler InteractableObjectUnused;

        public virtual void OnInteractableObjectTouched(InteractableObjectEventArgs e)
        {
            InteractableObjectTouched?.Invoke(this, e);
        }

        public virtual void OnInteractableObjectUntouched(InteractableObjectEventArgs e)
        {
            InteractableObjectUntouched?.Invoke(this, e);
        }

        public virtual void OnInteractableObjectUsed(InteractableObjectEventArgs e)
        {
            InteractableObjectUsed?.Invoke(this, e);
        }

        public virtual void OnInteractableObjectUnused(InteractableObjectEventArgs e)
        {
            InteractableObjectUnused?.Invoke(this, e);
        }
    }
}
