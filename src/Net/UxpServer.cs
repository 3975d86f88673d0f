/*
 * Runs a reliable-UDP server on one port and keeps one UxpOnUdp session per remote endpoint. Each
 * Update drains received datagrams and routes each one to its session, creating or replacing
 * sessions as needed, then ticks every session. Sessions call back through ISendImpl to send
 * datagrams and through IRecvImpl to deliver decoded protos or report closed links. The resulting
 * dispatches are gathered in a double buffer and returned from Update, and closed sessions are
 * recycled through a queue.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Util;

namespace Net
{
    public class UxpServer : ISendImpl, IRecvImpl
    {
        public interface IRecv
        {
            IDispatch Proto(INetUserToken token, object proto);
            IDispatch Linkbroken(long playerId, ReasonType reason);
        }

        IRecv m_recvImpl;
        MapVector<EndPoint, UxpOnUdp> m_tokens;
        Udp m_udp;
        int m_keepAliveMs;
        DoubleBuffer<IDispatch> m_impl = new DoubleBuffer<IDispatch>();
        DoubleBuffer<DagramPackage> m_totalReceive = new DoubleBuffer<DagramPackage>();

        Queue<UxpOnUdp> m_caches = new Queue<UxpOnUdp>();

        public UxpServer(int port, int keepAliveMs, IRecv recvImpl)
        {
            m_udp = new Udp(port);
            m_udp.WindowsShutImcp();
            m_keepAliveMs = keepAliveMs;
            m_tokens = new MapVector<EndPoint, UxpOnUdp>();
            m_recvImpl = recvImpl;
            Start();
        }

        public void Start()
        {

        }

        public void Close()
        {
            m_tokens.Clear();
            m_udp.Dispose();
        }

        public IList<IDispatch> Update(long currentTimeMs)
        {
            ///> 1.收取UDP包
            m_udp.Receive(m_totalReceive);
            IList<DagramPackage> packages = m_totalReceive.GetAndSwap();
            for (int i = 0; i < packages.Count; ++i)
            {
                DagramPackage response = packages[i];
                int offset = 0;
                // The first 32-bit word holds the conversation value, and the SYNC tag is parsed
                // from it.
                UInt32 conv = Uxp.DecodeU32(response.mtu.buffer, ref offset);
                uint SYNC = Uxp.ParseSync(conv);
                UxpOnUdp token = m_tokens.Get(response.sender);
                if (token != null)
                {
                    // When the SYNC differs from the session's, that session is closed with Error.
                    // A replacement session is made only when the next word is 0; otherwise the
                    // datagram is dropped.
                    if (token.SYNC != SYNC)
                    {
                        token.CloseImmediate(ReasonType.Error);
                        if (Uxp.DecodeU32(response.mtu.buffer, ref offset) != 0)
                            continue;
                        token = TokenNew(SYNC, m_keepAliveMs);
                        token.Start(response.sender, this, this);
                        m_tokens.Add(response.sender, token);
                    }
                    else if (token.recvQueueSize > 255)
                    {
                        // An oversized receive queue is only logged, and the datagram is still
                        // passed to the session.
                        Logger.Instance.Error("client attack me", null);
                    }
                }
                else
                {
                    // An unknown endpoint gets a session only when the second word is 0. For
                    // example, a datagram whose second word is 5 is skipped.
                    if (Uxp.DecodeU32(response.mtu.buffer, ref offset) != 0)
                        continue;
                    token = TokenNew(SYNC, m_keepAliveMs);
                    token.Start(response.sender, this, this);
                    m_tokens.Add(response.sender, token);
                }
                token.Input(response.mtu);
            }

            ///> 2.处理UDP包
            MapVector<EndPoint, UxpOnUdp>.Node node = m_tokens.First;
            while (node != null)
            {
                MapVector<EndPoint, UxpOnUdp>.Node nt = node;
                // Next is taken before Update so the walk still works if updating a session
                // removes its node.
                node = node.Next;
                nt.Value.Update(currentTimeMs);
            }
            return m_impl.GetAndSwap();
        }

        ///> Implement ISendImpl

        public void __Send(byte[] data, int size, object user)
        {
            m_udp.Send(((UxpOnUdp)user).GetRemote(), data, size);
        }

        public void __SendTtsOut(object user)
        {
            (user as UxpOnUdp).CloseImmediate(ReasonType.Timeout);
        }

        public void Send(INetUserToken token, byte[] data, int offset, int length)
        {
            if (token != null) token.Send(data, offset, length);
        }

        public void Send(INetUserToken token, BlockStream bs)
        {
            if (token != null) token.Send(bs);
        }

        ///> Implement IRecvImpl
        void IRecvImpl.__OnReceive(UxpOnUdp uudp, System.IO.Stream stream)
        {
            using(CodeStream cs = new CodeStream(stream))
            {
                object proto = NetHelper.Decode(cs);
                IDispatch d = m_recvImpl.Proto(uudp.token, proto);
                if (d != null) m_impl.Add(d);
            }
        }

        void IRecvImpl.__OnLinkClose(UxpOnUdp uudp, ReasonType reason)
        {
            // An ActiveClose is not reported to the receiver, and every other reason produces a
            // Linkbroken dispatch. In both cases the endpoint entry is removed and the session is
            // queued for reuse.
            if (reason != ReasonType.ActiveClose)
            {
                IDispatch d = m_recvImpl.Linkbroken(uudp.token.playerId, reason);
                if (d != null) m_impl.Add(d);
            }
            m_tokens.Remove(uudp.GetRemote());
            TokenFree(uudp);
        }

        UxpOnUdp TokenNew(UInt32 sync, int keepAliveMs)
        {
            UxpOnUdp token = m_caches.Count > 0 ? m_caches.Dequeue() : new UxpOnUdp();
            // Both reused and new sessions are initialized here with the SYNC and the keep-alive.
            token.Initialize(sync, keepAliveMs, 15);
            return token;
        }
        void TokenFree(UxpOnUdp t)
        {
            m_caches.Enqueue(t);
        }
    }
}
