using System.Collections.Generic;
using UnityEngine;
using garderel.cfg;

namespace garderel
{
    /// <summary>
    /// Shows a unit's auras: each aura with an effect gets that effect on its socket of the unit's
    /// model while the aura lasts.
    /// </summary>
    public class GloryDisplayer : IGloryListener
    {
        Socket m_socket;
        Transform m_area2d;
        readonly List<KeyValuePair<glory, FXControl>> m_fxes = new List<KeyValuePair<glory, FXControl>>();

        /// <summary>
        /// The model's sockets, and the 2D area that Area2d auras go to (null puts them on the body).
        /// </summary>
        public void BindSocket(Socket socket, Transform area2d)
        {
            m_socket = socket;
            m_area2d = area2d;
        }

        public void OnAdd(glory aura)
        {
            if (string.IsNullOrEmpty(aura.fx)) return;
            var fx = FXControl.Create(GamePath.asset.fx.battle, aura.fx);
            fx.Play(m_socket.GetSocket(aura.socket, m_area2d));
            m_fxes.Add(new KeyValuePair<glory, FXControl>(aura, fx));
        }

        public void OnRmv(glory aura)
        {
            var idx = m_fxes.FindIndex(it => it.Key == aura);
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
