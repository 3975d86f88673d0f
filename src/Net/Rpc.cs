/*
 * Rpc is a pooled, serializable call record carrying serialId, askId, a request flag and an
 * arbitrary payload. Manager issues positive serial ids and keeps each outgoing request in a
 * locked map until one of two things happens. Either an answer with the same serialId is matched
 * by Receive, or Update finds its deadline passed and hands it to a timeout callback. Deadlines
 * use the clock value last given to the constructor or Update.
 */
using System;
using Util;
using System.Collections.Generic;

namespace Net
{
    public class Rpc : AutoRelease, ISerializable
    {
        public class Manager
        {
            /// <summary>
            /// Per-request lifetime in the same units as curTimeMs; set to 1000 when the
            /// constructor gets zero or less.
            /// </summary>
            readonly int m_timeOut;
            /// <summary>
            /// Clock last seen by the constructor or Update; AddRpc measures new deadlines from it,
            /// not from the real current time.
            /// </summary>
            long curTimeMs;
            int m_serialId = 0;
            /// <summary>
            /// Pending requests keyed by serialId; every access is guarded by locking this map.
            /// </summary>
            readonly MapVector<int, Rpc> m_contexts = new MapVector<int, Rpc>();

            public Manager(long curTimeMs, int timeOut = -1)
            {
                this.curTimeMs = curTimeMs;
                m_timeOut = timeOut > 0 ? timeOut : 1000;
            }

            /// <summary>
            /// Matches an answer to its request only by serialId and takes the request out of the
            /// pending map.
            /// </summary>
            public Rpc Receive(Rpc answer)
            {
                lock (m_contexts)
                {
                    return m_contexts.Remove(answer.serialId);
                }
            }

            public Rpc AddRpc(long askId, object ask, IRpcResultImpl resultImpl)
            {
                lock (m_contexts)
                {
                    while (true)
                    {
                        // After int.MaxValue the increment wraps to a negative value, which the
                        // next line resets to 1, so ids stay positive.
                        ++m_serialId;
                        if (m_serialId <= 0) m_serialId = 1;
                        // Ids still waiting for an answer are skipped, so two live requests never
                        // share a serialId.
                        if (!m_contexts.ContainsKey(m_serialId))
                        {
                            Rpc q = PoolObj<Rpc>.Alloc();
                            q.serialId = m_serialId;
                            q.askId = askId;
                            q.request = true;
                            q.data = ask;
                            // Example: last clock 5000 with the default 1000 gives a deadline of
                            // 6000.
                            q.timeOut = curTimeMs + m_timeOut;
                            q.resultImpl = resultImpl;

                            m_contexts.Add(m_serialId, q);
                            return q;
                        }
                    }
                }
            }

            /// <summary>
            /// Drops all pending requests without calling any timeout handler.
            /// </summary>
            public void CloseAllContexts()
            {
                lock (m_contexts)
                {
                    m_contexts.Clear();
                }
            }

            public void Update(long curTimeMs, Action<Rpc> timeout)
            {
                lock (m_contexts)
                {
                    this.curTimeMs = curTimeMs;

                    m_contexts.ForEach(it =>
                    {
                        Rpc v = it.Value;
                        // Expired entries are removed and reported while the lock is held, so the
                        // callback runs under it.
                        if (curTimeMs >= v.timeOut)
                        {
                            m_contexts.Remove(it);
                            timeout(v);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Resets every field before the object goes back to the pool, including the async wait
        /// list.
        /// </summary>
        public override void UnInitialize()
        {
            serialId = 0;
            askId = 0;
            request = false;
            data = null;
            resultImpl = null;
            timeOut = 0;
            waits.Clear();
        }

        /// <summary>
        /// Protocol id reported through pId for this message type.
        /// </summary>
        public const int PID = 4;
        public int pId { get { return PID; } }
        /// <summary>
        /// Field order here must mirror Read: int32 serialId, int64 askId, bool request, then the
        /// encoded payload.
        /// </summary>
        public void Write(IStream os)
        {
            os.WriteInt32(serialId);
            os.WriteInt64(askId);
            os.WriteBoolean(request);
            NetHelper.Encode(data, os);
        }
        public void Read(IStream os)
        {
            serialId = os.ReadInt32();
            askId = os.ReadInt64();
            request = os.ReadBoolean();
            data = NetHelper.Decode(os);
        }

        public int serialId;
        public long askId;
        public bool request;
        public object data; // 为了与老rpc通信, 所以不能用refpool
        public IRpcResultImpl resultImpl; // 异步模式下使用 ，记得清除

        public long timeOut;
        public List<IDispatch> waits = new List<IDispatch>(); //异步模式下使用 ，记得清除

        /// 返回answer
        public static Rpc MakeResp(object answer, int serialId, long askId)
        {
            Rpc q = PoolObj<Rpc>.Alloc();
            q.data = answer;
            q.serialId = serialId;
            q.askId = askId;
            q.request = false;
            return q;
        }

    }
}
