// Stand-in for Unity's UnityEngine.Events (Unity itself cannot be had here): events with runtime
// listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners are runtime delegates kept in a list, and Invoke calls a copy of that list; unlike
    /// Unity, UnityEvent&lt;T0&gt; here has no RemoveListener.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_Calls.RemoveAll(c => c == call);
        }

        public void Invoke()
        {
            foreach (UnityAction c in m_Calls.ToArray())
                c();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_Calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> c in m_Calls.ToArray())
                c(arg0);
        }
    }
}
