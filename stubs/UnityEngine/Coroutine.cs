// Stand-in for Unity's coroutines (Unity itself cannot be had here): Coroutine and the yield
// instructions, resumed by Host.Frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        internal bool m_Done;
        // What it waits for, yielded in frame m_Frame (during the end of frame if m_InEnd).
        internal object m_Wait;
        internal int m_Frame;
        internal bool m_InEnd;
        internal double m_Until;
        // Nested IEnumerators run inside the routine that yielded them.
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        // Whether it goes on now, in the update (end false) or end-of-frame part of the frame.
        internal bool Ready(bool end)
        {
            if (m_Wait is WaitForEndOfFrame)
                return end && (Host.s_Frame > m_Frame || !m_InEnd);
            return !end && !(m_Wait is Coroutine) && Host.s_Frame > m_Frame && Time.s_Time >= m_Until;
        }

        // Runs to the next yield that waits, or to the end.
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    Stop();
                    return;
                }
                if (m_Done)
                    return;
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count > 0)
                        continue;
                    Stop();
                    // Routines waiting for this one go on at once.
                    foreach (Coroutine c in Host.s_Routines.ToArray())
                    {
                        if (c.m_Wait == this && !c.m_Done)
                            c.Step();
                    }
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other && other.m_Done)
                    continue;
                m_Wait = y;
                m_Frame = Host.s_Frame;
                m_InEnd = Host.s_InEnd;
                m_Until = Time.s_Time + (y is WaitForSeconds w ? w.m_Seconds : 0);
                return;
            }
        }

        internal void Stop()
        {
            m_Done = true;
            Host.s_Routines.Remove(this);
        }
    }
}
