/*
 * Runs cooperative coroutines. The shared Manager keeps running Coroutine objects in a linked list
 * in start order, and each Manager.Update advances every coroutine in Norm state by one step while
 * dropping those already Done or Killed. The static Iterate decides each step from the
 * enumerator's Current: null waits one update, and a nested IEnumerator or a LinkedList of them is
 * stepped first while the outer one holds. An IYieldInstruction holds until done, and any other
 * value goes to the optional customProcesser hook. Each coroutine records an owner, which lets
 * CoroutineHelper pause, resume, stop and count only the coroutines it started.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Util
{
    public class Coroutine
    {
        /// <summary>
        /// Answer from customProcesser: Done lets the enumerator move on, and Continue keeps it on
        /// the same yielded value for another update.
        /// </summary>
        public enum ProcessState
        {
            Done,
            Continue,
        }

        public delegate ProcessState CustomProcesser(IEnumerator e);
        /// <summary>
        /// Static hook shared by every coroutine and consulted only for yielded values the built-in
        /// cases don't handle; while it is null, such a value ends the coroutine.
        /// </summary>
        public static CustomProcesser customProcesser;

        /// <summary>
        /// Update steps Norm entries, skips Paused entries but keeps them listed, and drops Done or
        /// Killed entries on its next pass.
        /// </summary>
        public enum State : int
        {
            Norm = 1,
            Paused = 2,
            Done = 3,
            Killed = 4,
        }
        private State m_state = State.Norm;
        public State state { get { return m_state; } }

        private Coroutine() { }

        /// <summary>
        /// Only a live coroutine (Norm or Paused) can be killed, so a second Kill, or a Kill after
        /// it has finished, does not call onFinish again; the list entry stays until the next
        /// Update removes it.
        /// </summary>
        public void Kill()
        {
            if (m_state == State.Norm || m_state == State.Paused)
            {
                m_state = State.Killed;
                if (m_onFinish != null) m_onFinish();
            }
        }

        public readonly static Manager manager = new Manager();

        public class Manager
        {
            private Queue<Coroutine> m_caches = new Queue<Coroutine>();
            private LinkedList<Coroutine> m_runers = new LinkedList<Coroutine>();
            private int id = 0;

            public Manager()
            {
            }

            /// <summary>
            /// Contains is a linear scan, and a duplicate throws. With executeImmediate the first
            /// step runs inside the start call, so a coroutine that finishes at once calls onFinish
            /// before StartCoroutine returns.
            /// </summary>
            private void Add(Coroutine coroutine, bool executeImmediate = false)
            {
                if (!m_runers.Contains(coroutine))
                {
                    m_runers.AddLast(coroutine);
                    if (executeImmediate)
                    {
                        coroutine.Iterate();
                    }
                }
                else
                {
                    throw new System.Exception("fuck error");
                }
            }

            internal void Rmv(Coroutine coroutine)
            {
                m_runers.Remove(coroutine);
            }

            #region public

            internal void Clear()
            {
                m_runers.Clear();
            }

            public void Update()
            {
                // The next node is read before the current one is removed or stepped, so removal
                // does not break the walk; a coroutine that finishes during this pass is removed
                // on the following pass.
                var node = m_runers.First;
                while (node != null)
                {
                    var temp = node;
                    node = node.Next;
                    if (temp.Value.state == State.Killed || temp.Value.state == State.Done)
                    {
                        m_runers.Remove(temp);
                    }
                    else if (temp.Value.state == State.Norm)
                    {
                        temp.Value.Iterate();
                    }
                }
            }

            public void StopAllWithOwner(object ow)
            {
                // A null owner returns at once, so ownerless coroutines cannot be stopped in bulk.
                if (ow == null) return;
                var node = m_runers.First;
                while (node!=null)
                {
                    var temp = node;
                    node = node.Next;
                    if (temp.Value.m_owner == ow)
                    {
                        temp.Value.Kill();
                    }
                }
            }

            public void PauseAllWithOwner(object ow, bool flag)
            {
                if (ow == null) return;
                for (var node = m_runers.First; node != null; node = node.Next)
                {
                    // The state test matches only coroutines in the opposite state: flag true
                    // moves Norm to Paused, and false moves Paused back to Norm. Done or Killed
                    // entries are left alone.
                    if (node.Value.m_owner == ow && node.Value.m_state == (flag ? State.Norm : State.Paused))
                    {
                        node.Value.m_state = flag ? State.Paused : State.Norm;
                    }
                }
            }

            public Coroutine StartCoroutine(IEnumerator e, bool executeImmediate, Action onFinish)
            {
                return StartCoroutine(null, e, executeImmediate, onFinish);
            }
            public Coroutine StartCoroutine(object ow, IEnumerator e, bool executeImmediate, Action onFinish)
            {
                // Every field is reset because a dequeued instance may still hold values from an
                // earlier run.
                Coroutine c = m_caches.Count > 0 ? m_caches.Dequeue() : new Coroutine();
                c.m_cm = this;
                c.m_id = ++id;
                c.m_e = e;
                c.m_owner = ow;
                c.m_onFinish = onFinish;
                c.m_state = State.Norm;
                Add(c, executeImmediate);
                return c;
            }
            public int Count(object ow)
            {
                // Also counts Paused entries and any Done or Killed entries that Update has not
                // yet removed.
                int num = 0;
                for (var node = m_runers.First; node != null; node = node.Next)
                {
                    if (node.Value.m_owner == ow) num++;
                }
                return num;
            }
            #endregion
        }

        Manager m_cm = null;
        int m_id = 0;
        IEnumerator m_e;
        object m_owner;
        Action m_onFinish = null;
        /// <summary>
        /// Returns true while the coroutine should stay alive and false once it has finished.
        /// Trace: the outer enumerator yields an inner one, X. Each update steps X by these same
        /// rules, and while that returns true the outer one stays put. When X runs out, the outer
        /// MoveNext runs in that same step. For a yielded LinkedList, finished children are
        /// removed, and the outer enumerator moves on only in the step that empties the list.
        /// </summary>
        static bool Iterate(IEnumerator e)
        {
            if (e == null)
            {
                return false;
            }
            else if (e.Current is LinkedList<IEnumerator>)
            {
                var list = e.Current as LinkedList<IEnumerator>;
                var node = list.First;
                while (node != null)
                {
                    var temp = node;
                    node = node.Next;
                    if (!Iterate(temp.Value))
                    {
                        list.Remove(temp);
                    }
                }
                return list.Count > 0 || e.MoveNext();
            }
            else if (e.Current is IEnumerator)
            {
                return Iterate(e.Current as IEnumerator) || e.MoveNext();
            }
            else if (e.Current == null)
            {
                // At the start and after yield return null, the next update runs the next step.
                return e.MoveNext();
            }
            else if (e.Current is IYieldInstruction)
            {
                var yi = e.Current as IYieldInstruction;
                if (!yi.done) return true;//false是next，true是stay
                return e.MoveNext();
            }
            else
            {
                if (customProcesser != null)
                {
                    switch (customProcesser(e))
                    {
                        case ProcessState.Done:
                            return e.MoveNext();
                        case ProcessState.Continue:
                            return true;
                    }
                }
                // With no hook, or with a hook answer outside its two enum values, an unrecognised
                // yielded value ends the coroutine.
                return false;
            }
        }
        private void Iterate()
        {
            // A false result marks the coroutine Done and calls onFinish; the manager drops it on
            // its next Update.
            bool condition = Iterate(m_e);
            if (!condition)
            {
                m_state = State.Done;
                if (m_onFinish != null) m_onFinish();
            }
        }
    }

    /// <summary>
    /// Passes itself as owner, so pausing, stopping and HasRunning reach only the coroutines
    /// started through this instance on the shared manager.
    /// </summary>
    public class CoroutineHelper
    {
        public Coroutine StartCoroutine(IEnumerator e, Action whenFinished = null)
        {
            return StartCoroutine(e, whenFinished, false);
        }
        public Coroutine StartCoroutineImmediate(IEnumerator e, Action whenFinished = null)
        {
            return StartCoroutine(e, whenFinished, true);
        }
        Coroutine StartCoroutine(IEnumerator e, Action whenFinished, bool executeImmediate)
        {
            return Coroutine.manager.StartCoroutine(this, e, executeImmediate, whenFinished);
        }
        public void PauseAll()
        {
            PauseFlagAll(true);
        }
        public void UnpauseAll()
        {
            PauseFlagAll(false);
        }
        public void StopAll()
        {
            Coroutine.manager.StopAllWithOwner(this);
        }
        void PauseFlagAll(bool flag)
        {
            Coroutine.manager.PauseAllWithOwner(this, flag);
        }
        public bool HasRunning()
        {
            return Coroutine.manager.Count(this) > 0;
        }
    }
}
