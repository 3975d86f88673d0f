using System.Collections.Generic;
using UnityEngine;
using garderel.cfg;

namespace garderel
{
    /// <summary>
    /// Effects on a unit model's sockets, each kept while what it shows lasts: the buffs' and the
    /// auras' displayers share it.
    /// </summary>
    public abstract class SocketEffects<T> where T : class
    {
        Socket m_socket;
        Transform m_area2d;
        readonly List<KeyValuePair<T, FXControl>> m_fxes = new List<KeyValuePair<T, FXControl>>();

        /// <summary>
        /// The model's sockets, and the 2D area that Area2d effects go to (null puts them on the body).
        /// </summary>
        public void BindSocket(Socket socket, Transform area2d)
        {
            m_socket = socket;
            m_area2d = area2d;
        }

        /// <summary>
        /// Without an effect nothing shows.
        /// </summary>
        protected void Add(T key, string fxName, effect._socket socket)
        {
            if (string.IsNullOrEmpty(fxName)) return;
            var fx = FXControl.Create(GamePath.asset.fx.battle, fxName);
            fx.Play(m_socket.GetSocket(socket, m_area2d));
            m_fxes.Add(new KeyValuePair<T, FXControl>(key, fx));
        }

        public void OnRmv(T key)
        {
            var idx = m_fxes.FindIndex(it => it.Key == key);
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
