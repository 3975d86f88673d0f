using System;

namespace garderel.LSharpScript
{
    /// <summary>
    /// A text with an OK button, or OK and Cancel; each button hides the box and calls its delegate.
    /// </summary>
    public class MessageBoxFrame : GuiFrame
    {
        Action m_ok, m_cancel;

        public string desc { get; private set; }
        public MsgBoxType type { get; private set; }

        public void SetDesc(string desc, MsgBoxType type)
        {
            this.desc = desc;
            this.type = type;
            UnityEngine.Debug.Log("[message box] " + desc);
        }

        public void SetDelegater(Action ok, Action cancel)
        {
            m_ok = ok;
            m_cancel = cancel;
        }

        public void Ok() { Close(m_ok); }
        public void Cancel() { Close(m_cancel); }

        void Close(Action then)
        {
            Singleton<GuiManager>.Inst().HideFrame(this);
            if (then != null) then();
        }
    }
}
