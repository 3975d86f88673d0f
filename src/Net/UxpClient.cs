/*
 * Client side of the link: it owns a UDP socket and one UxpOnUdp session to a single server. Each
 * Update drains the socket and drops datagrams shorter than a header or bearing another sync, then
 * hands the rest to the session's input queue. It advances the session and returns the objects
 * decoded during that tick. Through ISendImpl, packets go out to the session's remote endpoint;
 * through IRecvImpl, complete messages are decoded into m_data and link closes are passed to the
 * Start callback.
 */
using System.Net;
using Util;
using System;
using System.Collections.Generic;

namespace Net
{
    public class UxpClient : ISendImpl, IRecvImpl
    {
        Udp m_udp;
        UxpOnUdp m_uxp = new UxpOnUdp();
        DoubleBuffer<DagramPackage> m_totalReceive = new DoubleBuffer<DagramPackage>();
        public UxpClient(int localPort = 0)
        {
            m_udp = new Udp(localPort);
        }

        public void Dispose()
        {
            m_udp.Dispose();
        }

        Action<ReasonType> m_closeWhenExcept;
        public void Start(ushort sync, IPEndPoint endport, Action<ReasonType> closeWhenExcept)
        {
            m_closeWhenExcept = closeWhenExcept;
            m_data.Clear();
            m_totalReceive.Clear();

            // A keep-connect of -1 turns off the idle timeout and turns on pinging in the reliable
            // layer.
            m_uxp.Initialize(sync, -1);
            m_uxp.Start(endport, this, this);
        }

        public void Stop()
        {
            m_uxp.CloseImmediate(ReasonType.Norm);
        }

        public void __Send(byte[] data, int size, object user)
        {
            m_udp.Send(m_uxp.GetRemote(), data, size);
        }

        /// <summary>
        /// user is the session given to Uxp.Initialize; once resends run out, the link closes with
        /// Timeout.
        /// </summary>
        public void __SendTtsOut(object user)
        {
            (user as UxpOnUdp).CloseImmediate(ReasonType.Timeout);
        }

        public void Send(byte[] data, int offset, int size)
        {
            m_uxp.Send(data, offset, size);
        }

        public void Send(BlockStream bs)
        {
            m_uxp.Send(bs);
        }

        void IRecvImpl.__OnReceive(UxpOnUdp session, System.IO.Stream stream)
        {
            // Each call delivers one reassembled message, decoded as a single object.
            using (CodeStream codeStream = new CodeStream(stream))
            {
                m_data.Add(NetHelper.Decode(codeStream));
            }
        }

        void IRecvImpl.__OnLinkClose(UxpOnUdp session, ReasonType reason)
        {
            if (m_closeWhenExcept != null)
                m_closeWhenExcept(reason);
        }

        // logicthread
        DoubleBuffer<object> m_data = new DoubleBuffer<object>();
        public IList<object> Update(long currentTimeMs)
        {
            //udp receive
            m_udp.Receive(m_totalReceive);
            // Datagrams gathered since the last swap; each one's MTU must be disposed or handed
            // on.
            var list = m_totalReceive.GetAndSwap();
            for (int i = 0; i < list.Count; ++i)
            {
                var udp = list[i];
                if (udp.mtu.count < Uxp.HEADER)
                {
                    udp.mtu.Dispose();
                    continue;
                }
                int offset = 0;
                uint meta = Uxp.DecodeU32(udp.mtu.buffer, ref offset);
                uint sync = Uxp.ParseSync(meta);
                // Only the sync half of the first header word is checked here; the type and
                // sequence checks come later in the session.
                if (sync == m_uxp.SYNC)
                {
                    m_uxp.Input(udp.mtu);
                }
                else
                {
                    udp.mtu.Dispose();
                }
            }

            m_uxp.Update(currentTimeMs);

            // Hands back the objects decoded during this Update.
            return m_data.GetAndSwap();
        }

    }
}
