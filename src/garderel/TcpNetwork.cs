/*
 * Sends and receives protocol objects either over a UxpClient connection or, without a network, by
 * handing them straight to local handlers. The Start overload used sets m_useNet, and Communicate
 * follows it. In network mode the object is encoded into one shared buffer and sent; in local mode
 * GMapSrvProtoSender runs the matching ProtoImpls handler at once. While a connection runs,
 * OnUpdate runs every frame to advance the client clock and dispatch received objects, under a
 * lock on the instance.
 */
using System;
using System.Collections.Generic;
using Util;
using UnityEngine;
using System.Net;
using Net;
using garderel.vellabex;
/// <summary>
/// mainsvr和gwsvr通信
/// 发送proto时，使用Communicate(iproto)
/// </summary>

namespace garderel
{
    public class TcpNetwork
    {

        /// <summary>
        /// A token that is always valid, sends and closes nothing, and only remembers a bound
        /// player id.
        /// </summary>
        private class _Token : Net.INetUserToken
        {
            public long playerId { get { return m_playerId; } }
            public bool valid { get { return true; } }
            public void BindPlayer(long playerId) { m_playerId = playerId; }
            public void Send(byte[] buffer, int offset, int length) { }
            public void Send(Util.BlockStream bs) { }
            public void CloseSafely() { }
            private long m_playerId;
        }

        public class GMapSrvProtoSender : IHelper
        {

            private CVector<object> m_onceReceive = new CVector<object>(); 

            public void Start(object resourceNo, long me)
            {
                m_me = me;
                Send(resourceNo);
            }

            /// <summary>
            /// Runs the handler synchronously with the stored player id, then returns the object to
            /// the factory, so callers must not use it afterwards.
            /// </summary>
            public void Send(object proto)
            {

                CreateImpl(m_me, proto).Process();
                Net.NetHelper.factory.Free(proto);
            }

            /// <summary>
            /// The id arguments of these overloads are not used: each decodes one object and sends
            /// it as m_me.
            /// </summary>
            public void Send(long playerId, Util.CodeStream os)
            {
                Send(NetHelper.Decode(os));
            }

            public void Send(long uniqueId, byte[] buffer, int offset, int count)
            {
                var memoryStream = new CodeStream(new System.IO.MemoryStream(buffer, offset, count));
                var proto = NetHelper.Decode(memoryStream);
                memoryStream.Close();
                Send(proto);
            }

            public void Send(long uniqueId, Util.BlockStream bs)
            {
                var memoryStream = new CodeStream(bs);
                var proto = NetHelper.Decode(memoryStream);
                memoryStream.Close();
                Send(proto);
            }

            public void Kickout(long uniqueId)
            {
            }

            public void Route2(object proto)
            {
                Send(proto);
            }

            public Net.IProto CreateImpl(long playerId, object proto)
            {
                return ProtoImpls.manager.GetImpl(proto, playerId);
            }

            private long m_me; // 玩家id
        }

        #region TCP网络

        protected Net.UxpClient client = new Net.UxpClient(0);
        private ushort SYNC;

        public bool IsNet { get { return m_useNet; } }

        /// <summary>
        /// proto factory
        /// </summary>
        public GMapSrvProtoSender local { get { return m_local; } }

        public TcpNetwork()
        {
            // Seeds the value passed to client.Start with a random 16-bit number, and each network
            // Start increments it before use.
            SYNC = (ushort)(Framework.rand.NextUInt() & (ushort)0xFFFF);
            m_bs = new Util.BlockStream(1024);
            m_os = new Util.CodeStream(m_bs);
        }

        public void Start(object resourceNo, long me)
        {
            // Calling Stop first means a restart unregisters OnUpdate and stops the client before
            // setting up again, which keeps a single frame callback.
            Stop();

            m_useNet = false;
            m_local.Start(resourceNo, me);
        }
        public void Start(string addr, System.Action<ReasonType> closeWhenExcept)
        {
            Stop();
            m_useNet = true;

            lock (this)
            {
                m_closeWhenExcept = closeWhenExcept;
                // addr is split on ':' into an IP literal for IPAddress.Parse and a port for
                // int.Parse, and a host name is not resolved.
                string[] tmp = addr.Split(':');
                m_timeMs = 0;
                client.Start(++SYNC, new IPEndPoint(IPAddress.Parse(tmp[0]), int.Parse(tmp[1])), closeWhenExcept);
                global::Singleton<Util.TimerManager>.Inst().onFrameUpdate.Add(OnUpdate);
            }
        }

        public void Stop()
        {
            lock (this)
            {
                global::Singleton<Util.TimerManager>.Inst().onFrameUpdate.Rmv(OnUpdate);
                client.Stop();
            }
        }

        public void Communicate(object proto)
        {
            if (m_useNet)
            {
                lock (this)
                {
                    Util.Logger.Instance.Info("TS " + proto.GetType(), null);
                    // Clearing first makes the send carry only this object, because m_os writes
                    // into m_bs, which is what client.Send gets.
                    m_os.SetLength(0);
                    Net.NetHelper.Encode(proto, m_os);
                    client.Send(m_bs);
                }
            }
            else
            {
                m_local.Send(proto);
            }
        }

        private void OnUpdate()
        {
            lock (this)
            {
                // The client clock advances a fixed 25 ms per frame from the zero set in Start,
                // whatever the real frame time.
                m_timeMs += 25;
                var msg = client.Update(m_timeMs);
                for (int i = 0; i < msg.Count; ++i)
                {
                    object proto = msg[i];
                    // Received objects are handled with player id 0 and freed, and the list is
                    // cleared once all are handled.
                    ProtoImpls.manager.GetImpl(proto, 0L).Process();
                    Net.NetHelper.factory.Free(proto);
                }
                msg.Clear();
            }
        }

        #endregion TCP网络

        private System.Action<ReasonType> m_closeWhenExcept;
        private bool m_useNet;
        private bool m_running;
        private int m_timeMs;

        private GMapSrvProtoSender m_local = new GMapSrvProtoSender();
        private Queue<object> protos = new Queue<object>();
        private BlockStream m_bs;
        private CodeStream m_os;
    }
}
