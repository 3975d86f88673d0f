/*
 * A session that splits outgoing payloads into packets and reassembles incoming ones on top of the
 * reliable layer. After the 8-byte header, each packet carries a marker byte: whole, more to come,
 * or last. Input and Send only queue MTUs. Update does the work: it checks the idle limit, feeds
 * queued input, delivers finished messages, flushes queued sends and drives resends. Calls go
 * Initialize, Start, then Update each tick. The state moves from Norm to Closing, when sending
 * finishes, then to Closed, when everything is freed and the listener is told once.
 */
using System;
using System.IO;
using System.Net;
using Util;

namespace Net
{
    class UxpOnUdp
    {
        enum CloseType
        {
            Norm,      // 正常开启通讯状态
            Closing,   // 已经接收了会话断掉的协议,只能转发消息
            Closed,    // 断掉会话,此状态下所有未发送的消息将释放
        }

        const int NotFrag = 0;
        const int Frag = 1;
        const int FragEnd = 2;

        Uxp m_uxp = new Uxp();
        CloseType m_closeType = CloseType.Norm;

        long m_serverKeepConnectMs;
        /// <summary>
        /// Incoming MTUs held until Update; 31 is a starting size and the queue grows when full.
        /// </summary>
        LoopQueue<MTU> m_receives = new LoopQueue<MTU>(31);
        LoopQueue<MTU> m_sendings = new LoopQueue<MTU>(31);
        /// <summary>
        /// Gathers fragment payloads until a final marker completes the message.
        /// </summary>
        BlockStream m_bs = new BlockStream(1024);

        IRecvImpl m_listerner;
        EndPoint m_remote;
        public uint SYNC { get { return m_uxp.GetSync(); } }
        UxpOnUdp._Token m_token;
        public INetUserToken token { get { return m_token; } }

        public int recvQueueSize { get { return m_receives.Count; } }
        public void Initialize(uint sync, int serverKeepConnectMs, int ttsRetry = 15)
        {
            // Clear leaves the state at Closed until Start moves it to Norm.
            Clear();

            // A fresh token per Initialize. Clear empties the previous one, so old holders can no
            // longer send through this session.
            m_token = new _Token(this);
            m_serverKeepConnectMs = serverKeepConnectMs;

            // Pinging is turned on only when no server idle limit is set.
            m_uxp.Initialize(sync, this, ttsRetry, serverKeepConnectMs <= 0);
        }

        public void Start(EndPoint remote, ISendImpl sendImpl, IRecvImpl recvImpl)
        {
            this.m_remote = remote;
            m_listerner = recvImpl;
            m_uxp.SetOutput(sendImpl);

            // -1 marks both clocks unset; the first Update stamps them.
            m_creatTimeMs = -1;
            m_lastRecvTime = -1;
            m_closeType = CloseType.Norm;
        }

        void Clear()
        {
            m_closeType = CloseType.Closed;
            m_bs.SetLength(0);

            while (!m_sendings.Empty())
            {
                m_sendings.Dequeue().Dispose();
            }
            while (!m_receives.Empty())
            {
                m_receives.Dequeue().Dispose();
            }

            m_uxp.Release();
            if (m_token != null)
                m_token.Clear();
        }

        public void CloseSafely() //未真正关闭
        {
            // Only an open session can start closing. Pending input is dropped, while pending
            // output still goes out, and Update closes the link with Norm once nothing remains
            // unacked.
            if (m_closeType == CloseType.Norm)
            {
                m_closeType = CloseType.Closing;
                while (!m_receives.Empty())
                {
                    m_receives.Dequeue().Dispose();
                }
            }
        }

        internal void CloseImmediate(ReasonType reason) //真正关闭
        {
            // The guard makes sure that resources are freed and the listener is notified only once
            // per session.
            if (m_closeType != CloseType.Closed)
            {
                Clear();
                if (m_listerner != null)
                    m_listerner.__OnLinkClose(this, reason);
            }
        }

        public void Send(byte[] buffer, int offset, int length)
        {
            if (m_closeType == CloseType.Norm)
            {
                // 1391 payload bytes per packet, so a full packet is 1391 + 1 marker + 8 header =
                // 1400 bytes.
                int dataBytesPerPage = Uxp.DATA - 1;// 1400 - header - type
                // Rounds up. Example: 3000 bytes gives 3 packets of 1391, 1391 and 218 bytes,
                // marked Frag, Frag and FragEnd. A length of 0 gives no packets.
                int pages = (length + (dataBytesPerPage - 1)) / dataBytesPerPage;
                for (int page = 0; page < pages; ++page)
                {
                    int count = page < pages - 1 ? dataBytesPerPage : length - (pages - 1) * dataBytesPerPage;
                    MTU replica = new MTU(count + 1 + Uxp.HEADER);
                    if (pages <= 1)
                    {
                        replica.buffer[Uxp.HEADER] = NotFrag;
                    }
                    else if (page == pages - 1)
                    {
                        replica.buffer[Uxp.HEADER] = FragEnd;
                    }
                    else
                    {
                        replica.buffer[Uxp.HEADER] = Frag;
                    }
                    Buffer.BlockCopy(buffer, offset + page * dataBytesPerPage, replica.buffer, Uxp.HEADER + 1, count);
                    m_sendings.EnqueueAndGrowIfFull(replica);
                }
            }
        }

        public void Send(BlockStream bs)
        {
            int dataBytesPerBlock = Uxp.DATA - 1;
            // Streams whose block size is 1391 or more are not sent at all.
            if (m_closeType == CloseType.Norm && bs.BlockSize < dataBytesPerBlock)
            {
                long pages = (bs.Length + bs.BlockSize - 1) / bs.BlockSize;
                bs.Visit((buffer, count, page) =>
                {
                    MTU replica = new MTU(count + 1 + Uxp.HEADER);
                    if (pages <= 1)
                    {
                        replica.buffer[Uxp.HEADER] = NotFrag;
                    }
                    else if (page.current == page.max - 1)
                    {
                        replica.buffer[Uxp.HEADER] = FragEnd;
                    }
                    else
                    {
                        replica.buffer[Uxp.HEADER] = Frag;
                    }
                    Buffer.BlockCopy(buffer, 0, replica.buffer, Uxp.HEADER + 1, count);
                    m_sendings.EnqueueAndGrowIfFull(replica);
                });
            }
        }

        void Receive(MTU mtu)
        {
            try
            {
                // The payload after the marker byte is appended to the message stream.
                m_bs.Write(mtu.buffer, Uxp.HEADER + 1, mtu.count - Uxp.HEADER - 1);
                switch (mtu.buffer[Uxp.HEADER])
                {
                    case NotFrag:
                    case FragEnd:
                        // The stream is rewound before the listener reads it and truncated
                        // afterwards, so the next message starts empty.
                        m_bs.Seek(0, SeekOrigin.Begin);
                        m_listerner.__OnReceive(this, m_bs);
                        m_bs.SetLength(0);
                        break;
                    case Frag:
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e.Message, e);
                // A failure while reading closes the link with Error.
                CloseImmediate(ReasonType.Error);
            }
        }

        long m_creatTimeMs;
        long m_lastRecvTime;
        public void Update(long curTimeMs)
        {
            if (m_closeType == CloseType.Closed)
                return;

            if (m_serverKeepConnectMs > 0)
            {
                // The idle clock starts at the first Update. Example: with a limit of 30000 and
                // the last input at 10000, the link closes at 40001.
                if (m_lastRecvTime < 0) m_lastRecvTime = curTimeMs;
                if ((curTimeMs - m_lastRecvTime) > m_serverKeepConnectMs)
                {
                    CloseImmediate(ReasonType.Timeout);
                    return;
                }
            }
            if (m_creatTimeMs < 0) m_creatTimeMs = curTimeMs;

            // The reliable layer sees milliseconds since the first Update, cut to 32 bits.
            m_uxp.SetCurrentTime((uint)(curTimeMs - m_creatTimeMs));

            while (!m_receives.Empty())
            {
                var res = m_uxp.Input(m_receives.Dequeue());
                // Any accepted packet counts as activity, acks included.
                if (res) m_lastRecvTime = curTimeMs;
                else
                {
                    CloseImmediate(ReasonType.Error);
                    return; // 强制返回,防止有脏数据的话且用户重要变量没有初始化
                }
            }

            // A closing session delivers nothing more.
            if (m_closeType == CloseType.Norm)
                m_uxp.Recv(Receive);

            while (!m_sendings.Empty())
            {
                m_uxp.Send(m_sendings.Dequeue());
            }

            m_uxp.Update();

            // Closing ends once no packet is waiting or unacked.
            if (m_closeType == CloseType.Closing)
            {
                if (!m_uxp.HasDataSending())
                {
                    CloseImmediate(ReasonType.Norm);
                }
            }
        }

        public Uxp GetKcp() { return m_uxp; }
        public void Input(MTU mtu)
        {
            if (m_closeType != CloseType.Closed)
                m_receives.EnqueueAndGrowIfFull(mtu);
        }

        public long GetTimeout() { return m_serverKeepConnectMs; }
        public EndPoint GetRemote() { return m_remote; }

        public override string ToString()
        {
            return " remote: " + m_remote;
        }

        /// <summary>
        /// Handle given to users of the session; it stops sending after CloseSafely or Clear.
        /// </summary>
        class _Token : INetUserToken
        {
            long m_playerId;
            UxpOnUdp m_uxp;
            public _Token(UxpOnUdp uxp) { m_uxp = uxp; }
            public long playerId { get { return m_playerId; } }
            public bool valid { get { return m_uxp != null; } }
            public void BindPlayer(long playerId)
            {
                // The first positive id binds. Example: BindPlayer(7) binds, a second
                // BindPlayer(7) is allowed, and BindPlayer(8) then throws.
                if (playerId > 0 && m_playerId <= 0) m_playerId = playerId;
                else if (m_playerId != playerId) throw new InvalidOperationException();
            }
            public void Send(byte[] buffer, int offset, int length)
            {
                if (m_uxp != null) m_uxp.Send(buffer, offset, length);
            }
            public void Send(BlockStream bs)
            {
                if (m_uxp != null) m_uxp.Send(bs);
            }
            public void CloseSafely()
            {
                if (m_uxp != null) m_uxp.CloseSafely();
                m_uxp = null;
            }
            public void Clear()
            {
                m_uxp = null;
            }
        }
    }

}
