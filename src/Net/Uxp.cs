/*
 * Provides reliable, ordered delivery over datagrams. Each packet starts with an 8-byte header: a
 * meta word, with the 16-bit sync in the high half and the type in the low byte, followed by a
 * sequence number. Outgoing MTUs wait in send_queue. _Send moves them into send_buf, which holds
 * at most 256 in flight, numbers them, and transmits them. Update resends any overdue packet until
 * ttsRetry is exceeded. Incoming messages land in a 256-slot ring indexed from recv_window_front,
 * are acked, and move in order to recv_queue for Recv. Acks release the acknowledged prefix of
 * send_buf, which frees window space.
 */
using System;
using Util;
using System.Collections.Generic;

namespace Net
{
    /// <summary>
    /// Pooled byte buffer plus the number of bytes in use; whoever holds it must call Dispose
    /// exactly once.
    /// </summary>
    public struct MTU
    {
        public byte[] buffer;
        public int count;

        public MTU(int count) { this.count = count > 0 ? count : Uxp.MTU; buffer = PoolByteArrayAlloc.Alloc(this.count); }

        public void Dispose()
        {
            // Because MTU is a struct, nulling buffer here affects only this copy; other copies
            // still hold the array.
            if (buffer != null)
            {
                PoolByteArrayAlloc.Free(buffer);
                buffer = null;
                count = 0;
            }
        }
    }

    class Uxp
    {
        /// <summary>
        /// One outgoing packet and its retransmission state.
        /// </summary>
        class SendBuffer : AutoRelease
        {
            public uint meta;
            public uint sn;
            public MTU mtu;
            /// <summary>
            /// Time at which the packet is resent if no ack has arrived, in the same units as
            /// current.
            /// </summary>
            public uint tts;       // 重传计时  
            public int retry;
            public int ack;
            /// <summary>
            /// Time the packet was queued; an ack measures delay from it, so that delay includes
            /// time spent in send_queue.
            /// </summary>
            public uint _sendtime;  // 日志时间

            internal void Initialize(MTU mtu, uint meta)
            {
                this.meta = meta;
                this.mtu = mtu;
            }

            /// <summary>
            /// Overwrites the first 8 bytes of the buffer with meta and sn, so the payload must
            /// start at HEADER.
            /// </summary>
            internal void Prepare(uint sn)
            {
                this.sn = sn;
                tts = 0;
                retry = 0;
                ack = 0;

                int offset = 0;
                EncodeU32(mtu.buffer, ref offset, meta);
                EncodeU32(mtu.buffer, ref offset, sn);
            }

            public override void UnInitialize()
            {
                meta = 0;
                sn = 0;
                mtu.Dispose();
                tts = 0;
                retry = 0;
                ack = 0;
                _sendtime = 0;
            }
        }

        /// <summary>
        /// One receive-ring slot; __repeat counts how often its sequence number has arrived, and
        /// zero means the slot is empty.
        /// </summary>
        class RecvBuffer : AutoRelease
        {
            internal MTU mtu;
            internal uint __repeat;
            internal uint __sn;

            internal void Initialize(MTU mtu)
            {
                this.mtu = mtu;
            }

            public override void UnInitialize()
            {
                mtu.Dispose();
                __repeat = 0;
                __sn = 0xffff;
            }
        }

        public const int MTU = 1400;
        public const int HEADER = 8;
        /// <summary>
        /// Payload room in one packet: 1400 minus the 8-byte header.
        /// </summary>
        public const int DATA = 1392;
        public const int MSG = 1;
        public const int ACK = 2;
        public const ushort WINDOW = 256;
        const int PING_INTERVAL = 1000;
        const ushort TTS = 200;

        /// <summary>
        /// Example: Meta(5, ACK) is 0x00050002. ParseSync returns 5 and ParseType returns 2.
        /// </summary>
        static public uint Meta(uint sync, byte type) { return ((sync << 16) | type); }
        static public uint ParseSync(uint meta) { return meta >> 16; }
        static public byte ParseType(uint meta) { return (byte)(meta & 0xff); }

        /// <summary>
        /// Little-endian and advances offset by 4; 0x01020304 is written as bytes 04 03 02 01.
        /// </summary>
        static public void EncodeU32(byte[] p, ref int offset, uint ui)
        {
            p[offset++] = (byte)(ui >> 0);
            p[offset++] = (byte)(ui >> 8);
            p[offset++] = (byte)(ui >> 16);
            p[offset++] = (byte)(ui >> 24);
        }

        static public uint DecodeU32(byte[] p, ref int offset)
        {
            uint v1 = (uint)p[offset++];
            uint v2 = (uint)p[offset++] << 8;
            uint v3 = (uint)p[offset++] << 16;
            uint v4 = (uint)p[offset++] << 24;
            return v1 | v2 | v3 | v4;
        }

        byte[] headerbuf = new byte[HEADER];
        uint SYNC = 0;
        uint SN = 0;

        uint recv_window_front = 0;
        uint current = 0;                     //当前时间 
        uint nextUpdate = 0;

        LinkedList<RecvBuffer> recv_queue = new LinkedList<RecvBuffer>();
        LinkedList<SendBuffer> send_queue = new LinkedList<SendBuffer>();
        LinkedList<SendBuffer> send_buf = new LinkedList<SendBuffer>();
        /// <summary>
        /// Ring of WINDOW slots; slot i stands for sequence number recv_window_front + i, so it
        /// must stay full.
        /// </summary>
        LoopQueue<RecvBuffer> recv_buf = new LoopQueue<RecvBuffer>(WINDOW);

        public uint delay { get { return ping.delay; } }
        struct Ping
        {
            public bool shouldping;
            public uint lastTime;
            public uint delay;
        }
        Ping ping = new Ping();

        public bool HasDataSending() { return send_queue.Count > 0 || send_buf.Count > 0; }

        object user;
        int ttsRetry;
        public void Initialize(uint sync, object user, int ttsRetry, bool shouldping)
        {
            Release();

            // Only the low 16 bits are kept, since the sync must fit the high half of the meta
            // word.
            this.SYNC = sync & 0xffff;
            this.user = user;
            this.ttsRetry = ttsRetry;
            ping.shouldping = shouldping;
            ping.lastTime = 0;
            ping.delay = 0;

            // Fills the ring with empty slots so that RecvMsg can index any offset from 0 to 255.
            for (int i = 0; i < recv_buf.Capcity; ++i)
            {
                recv_buf.Enqueue(PoolObj<RecvBuffer>.Alloc());
            }
        }

        public void Release()
        {
            SN = 0;
            recv_window_front = 0;
            user = null;
            current = 0;
            nextUpdate = 0;

            for (var node = recv_queue.First;
                node != null;
                node = node.Next)
            {
                node.Value.Dispose();
            }
            recv_queue.Clear();

            for (var node = send_queue.First;
                node != null;
                node = node.Next)
            {
                node.Value.Dispose();
            }
            send_queue.Clear();

            for (var node = send_buf.First;
               node != null;
               node = node.Next)
            {
                node.Value.Dispose();
            }
            send_buf.Clear();

            // Empties the ring; Initialize refills it before the link can be used again.
            while (!recv_buf.Empty())
            {
                recv_buf.Dequeue().Dispose();
            }
        }

        ISendImpl sendImpl;
        public void SetOutput(ISendImpl sendImpl)
        {
            this.sendImpl = sendImpl;
        }

        public void SetCurrentTime(uint current) { this.current = current; }

        public void Update()
        {
            // nextUpdate holds the earliest deadline, so calls before it do nothing.
            if (current < nextUpdate) return;

            //try send
            nextUpdate = uint.MaxValue;
            var node = send_buf.First;
            while (node != null)
            {
                var seg = node.Value;
                // The walk moves on before the segment is handled, so the loop never depends on
                // this node afterwards.
                node = node.Next;
                if (current >= seg.tts)
                {
                    ++seg.retry;
                    // Each packet is sent at most ttsRetry extra times. One more overdue pass
                    // reports a timeout to the output and stops the walk.
                    if (seg.retry <= ttsRetry)
                    {
                        seg.tts = current + 200;
                        sendImpl.__Send(seg.mtu.buffer, seg.mtu.count, user);
                        if (ping.shouldping) ping.lastTime = current + 1;
                    }
                    else
                    {
                        sendImpl.__SendTtsOut(user);
                        // 释放player所有资源, 然后close迭代器         
                        break;
                    }
                }
                if (seg.tts < nextUpdate)
                {
                    nextUpdate = seg.tts;
                }
            }

            // Capped so the next pass comes within 200 units. Example: current 1000 with the
            // earliest deadline 1150 gives 1150, while an empty send_buf gives 1200.
            if (nextUpdate > current + 200)
            {
                nextUpdate = current + 200;
            }

            // lastTime is set to current + 1 on every send so that it is non-zero even at time 0.
            // After 1000 quiet units an empty header-only MSG goes out, and the receiver acks it
            // but drops it because it carries no payload.
            if (ping.shouldping && ping.lastTime > 0 && current >= ping.lastTime + 1000)
            {
                Send(new MTU(HEADER), Uxp.MSG);
            }
        }

        public bool Input(MTU mtu)
        {
            // Packets without a full header are disposed and rejected; the caller treats false as
            // a fault.
            if (mtu.buffer == null || mtu.count < HEADER || mtu.buffer.Length < mtu.count)
            {
                mtu.Dispose();
                return false;
            }

            int offset = 0;
            uint meta = DecodeU32(mtu.buffer, ref offset);
            uint sn = DecodeU32(mtu.buffer, ref offset);

            byte type = ParseType(meta);
            switch (type)
            {
                // RecvMsg takes ownership of the MTU; an ACK carries nothing, so its buffer is
                // freed at once.
                case MSG: RecvMsg(type, sn, mtu); return true;
                case ACK: mtu.Dispose(); RecvAck(sn); return true;
            }
            return false;
        }

        public void Send(MTU mtu) { Send(mtu, MSG); }

        void Send(MTU mtu, byte type)
        {
            // The MTU must already reserve HEADER bytes at its start, because Prepare writes the
            // header into them.
            SendBuffer q = PoolObj<SendBuffer>.Alloc();
            q.Initialize(mtu, Meta(SYNC, type));
            q._sendtime = current;

            send_queue.AddLast(q);
            _Send();
        }

        public void Recv(Action<MTU> recv)
        {
            var node = recv_queue.First;
            // A receiver that closes the link empties recv_queue, which ends the walk.
            while (node != null && node.List != null)
            {
                var buffer = node.Value;
                node = node.Next;
                // Each buffer leaves the queue before the callback and is disposed after it, so
                // the receiver must not keep mtu.buffer.
                recv_queue.RemoveFirst();

                recv(buffer.mtu);
                buffer.Dispose();
            }
        }

        void SendAck(uint sn)
        {
            uint meta = Meta(SYNC, ACK);
            int offset = 0;
            // Acks reuse one 8-byte buffer and carry the acked packet's own sequence number.
            EncodeU32(headerbuf, ref offset, meta);
            EncodeU32(headerbuf, ref offset, sn);
            sendImpl.__Send(headerbuf, headerbuf.Length, user);
        }

        void RecvAck(uint sn)
        {
            //udp包丢失,可能有ack重复,在释放内存后不做特殊处理
            for (var node = send_buf.First; node != null; node = node.Next)
            {
                var seg = node.Value;
                if (seg.sn == sn)
                {
                    ++seg.ack;
                    break;
                }
            }

            // Only an acked prefix is freed. Example: with sn 10, 11 and 12 in flight, an ack for
            // 11 frees nothing, and a later ack for 10 frees both 10 and 11.
            while (send_buf.Count > 0)
            {
                SendBuffer seg = send_buf.First.Value;
                if (seg.ack > 0)
                {
                    // Round-trip delay taken from the last segment released by this ack.
                    ping.delay = current - seg._sendtime;
                    send_buf.RemoveFirst();
                    seg.Dispose();
                }
                else break;
            }

            // Freed window space is refilled straight away from send_queue.
            _Send();
        }

        void _Send()
        {
            while (true)
            {
                if (send_queue.Count <= 0) break;//队列没数据
                // At most WINDOW packets may wait for acks; the rest stay queued.
                if (send_buf.Count >= WINDOW) break;//发送堵塞
                SendBuffer received = send_queue.First.Value;
                send_queue.RemoveFirst();
                received.Prepare(SN++);
                send_buf.AddLast(received);
                received.tts = current + 200;
                sendImpl.__Send(received.mtu.buffer, received.mtu.count, user);
                if (ping.shouldping)
                {
                    ping.lastTime = current + 1;
                }
            }
        }

        /// <summary>
        /// Gives a non-negative result when sn lies in the window from front up to end and -1
        /// otherwise. A separate branch covers a window that wraps past uint.MaxValue. Callers here
        /// only test the sign.
        /// </summary>
        static int INDEX(uint front, uint end, uint sn)
        {
            if (sn >= front && sn < end) return (int)(sn - front);	//check if present in window;
            if (end > front)
                return -1;
            if (sn >= front) return (int)(sn - front);   //check if present in window;
            if (sn < end)
                return -1 - (int)front + (int)sn;
            return -1;
        }

        void RecvMsg(byte type, uint sn, MTU mtu)
        {
            if (INDEX(recv_window_front, recv_window_front + WINDOW, sn) >= 0)
            {
                // Slot offset equals distance from the window front. Example: front 10 and sn 12
                // use slot 2.
                RecvBuffer free = recv_buf[(int)(sn - recv_window_front)];
                // Only the first arrival stores its MTU; duplicates just raise the counter.
                if (free.__repeat == 0)
                {
                    free.Initialize(mtu);
                    free.__sn = sn;
                }
                else if (free.__sn != sn)
                {
                    Logger.Instance.Error("why??");
                }
                ++free.__repeat;

                // Every arrival is acked, duplicates too, so the sender stops resending even when
                // an earlier ack was lost.
                SendAck(sn);

                // The window slides over each filled slot at the front, and a fresh empty slot is
                // appended each time. Example: with front 10 and slot 2 filled, the arrival of 10
                // moves front to 11 and stops there, because 11 is still missing.
                while (!recv_buf.Empty())
                {
                    free = recv_buf.Peek();
                    if (free.__repeat != 0)
                    {
                        recv_buf.Dequeue();
                        recv_buf.Enqueue(PoolObj<RecvBuffer>.Alloc());
                        // Header-only packets, such as pings, are acked but never delivered.
                        if (free.mtu.count > HEADER) recv_queue.AddLast(free);
                        else free.Dispose();
                        ++recv_window_front;
                    }
                    else break;
                }
            }
            else if (INDEX(recv_window_front - WINDOW, recv_window_front, sn) >= 0)
            {
                // Packets from the previous window were already delivered; they are acked again
                // because the sender evidently missed the ack.
                SendAck(sn);
            }
        }

        public uint GetSync()
        {
            return SYNC;
        }
    }
}
