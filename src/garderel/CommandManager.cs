/*
 * Runs command objects through executors registered by the command's exact runtime type. There is
 * one shared executor per type, so each lookup attaches the current command to it, replacing the
 * last. Exe runs the commands in order and passes the finish callback only to the last one.
 * CheckBeforeExe runs nothing unless every executor's Check passes.
 */
using System;
using System.Collections.Generic;

namespace garderel
{
    public class CommandManager
    {
        private Dictionary<Type, ICmdExe> m_cmdExeImpls = new Dictionary<Type, ICmdExe>();

        public void Register(Type proto, ICmdExe impl)
        {
            // Dictionary.Add throws ArgumentException if this type already has an executor.
            m_cmdExeImpls.Add(proto, impl);
        }

        private ICmdExe GetImpl(Object proto)
        {
            // Throws KeyNotFoundException for an unregistered type; base types and interfaces are
            // not searched.
            var ret = m_cmdExeImpls[proto.GetType()];
            ret.AttachCmd(proto);
            return ret;
        }
        public void Exe(params object[] commanders)
        {
            Exe(null, commanders);
        }
        public void Exe(Action whenFinish, params object[] commanders)
        {
            // With an empty list nothing runs and whenFinish is never invoked.
            for (int i = 0; i < commanders.Length; ++i) {
                if (i == commanders.Length - 1) {
                    GetImpl(commanders[i]).Run(whenFinish);
                } else {
                    GetImpl(commanders[i]).Run(null);
                }
            }
        }
        public void CheckBeforeExe(params object[] commanders)
        {
            CheckBeforeExe(null, commanders);
        }
        public void CheckBeforeExe(Action whenFinish, params object[] commanders)
        {
            for (int i = 0; i < commanders.Length; ++i) {
                if (!GetImpl(commanders[i]).Check()) return;
            }
            // Each command is attached again here, because the check loop left only the last one
            // attached.
            Exe(whenFinish, commanders);
        }
    }
}
