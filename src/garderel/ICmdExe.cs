/*
 * Runs a command that is first checked, then given an attached command object, and reports when it
 * finishes through a callback.
 */
using System;

namespace garderel
{
    public interface ICmdExe
    {
        bool Check();
        void Run(Action whenFinish);
        void AttachCmd(object cmd);
    }
}
