/*
 * Typed base for executors; AttachCmd casts the command to T, throwing InvalidCastException on a
 * mismatch.
 */
using System;

namespace garderel
{
    public abstract class ICmdExeImpl<T> : ICmdExe    {
        T m_cmd;
        public T cmd { get { return m_cmd; } }

        public void AttachCmd(Object cmd)
        {
            m_cmd = (T)cmd;
        }

        public abstract bool Check();
        public abstract void Run(Action whenFinish);
    }
}
