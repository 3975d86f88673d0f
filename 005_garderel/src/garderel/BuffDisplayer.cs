using System.Collections.Generic;
using UnityEngine;
using garderel.cfg;

namespace garderel
{
    /// <summary>
    /// Shows a unit's buffs: each displayed buff with an effect gets that effect on its socket of
    /// the unit's model while the buff lasts.
    /// </summary>
    public class BuffDisplayer : IBuffListener
    {
        Socket m_socket;
        Transform m_area2d;
        readonly List<KeyValuePair<effect, FXControl>> m_fxes = new List<KeyValuePair<effect, FXControl>>();

        /// <summary>
        /// The model's sockets, and the 2D area that Area2d buffs go to (null puts them on the body).
        /// </summary>
        public void BindSocket(Socket socket, Transform area2d)
        {
            m_socket = socket;
            m_area2d = area2d;
        }

        /// <summary>
        /// A buff marked not to display, or without an effect, shows nothing.
        /// </summary>
        public void OnAdd(effect buff)
        {
            if (!buff.display || string.IsNullOrEmpty(buff.fx)) return;
            var fx = FXControl.Create(GamePath.asset.fx.battle, buff.fx);
            fx.Play(m_socket.GetSocket(buff.socket, m_area2d));
            m_fxes.Add(new KeyValuePair<effect, FXControl>(buff, fx));
        }

        public void OnRmv(effect buff)
        {
            var idx = m_fxes.FindIndex(it => it.Key == buff);
            if (idx < 0) return;
            FXControl.Destroy(m_fxes[idx].Value);
            m_fxes.RemoveAt(idx);
        }

        public void OnClear()
        {
            for (int i = 0; i < m_fxes.Count; ++i) FXControl.Destroy(m_fxes[i].Value);
            m_fxes.Clear();
        }
    }
}
