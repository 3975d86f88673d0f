/*
 * Holds frame parameter types, two static helpers over config tables, and a client layer that
 * sends game protocol objects one at a time. IHttpNetwork keeps a queue of pending protocols. Once
 * started, its OnFrameUpdate runs every frame from TimerManager, sends the head of the queue when
 * nothing is in flight, and waits up to 5 seconds for a reply. HttpUxp sends over a UxpClient and
 * pulls replies from its Update, while HttpWWW posts through Unity's WWW and polls it in
 * CheckReceive. Decoded replies go to Process, which dispatches to a protocol handler, and
 * HttpNetwork exposes one shared instance of each transport.
 */
using HtmlAgilityPack;
using System;
using System.Collections;
using System.Collections.Generic;
using Util;
using Net;

namespace garderel
{
    public class FightFrameParam : FrameParam
    {
        public UnityEngine.AnimationCurve curve;
        public float flyTime = 1f;
        public float zoomSpeed = 1f;
        public float dragSpeed = 0.05f;
        public float yMin = 1f;
        public float yMax = 5f;
    }

    public class GuideFrameParam : FrameParam
    {
        public UnityEngine.Sprite rect;
        public UnityEngine.Sprite circle;
    }

    public class SignFrameParam : FrameParam
    {
        public UnityEngine.AnimationCurve curve;
        public int multi50Ms = 50;
    }

    /// <summary>
    /// One player exp record with its neighbours as built by __GroupUpExp. prev is null for the
    /// first record and next is null for the last.
    /// </summary>
    public class GrowUpExp
    {
        public cfg.playerExp prev;
        public cfg.playerExp curr;
        public cfg.playerExp next;

    }
    public class MoreEffectient
    {
        /// <summary>
        /// Static scratch state shared by all calls. m_owned and m_heroFreeCfg are set by
        /// __SortSoldier and read by HeroCompare, so HeroCompare only works after __SortSoldier has
        /// set them.
        /// </summary>
        private static GrowUpExp m_tmp;
        private static List<int> m_owned;
        private static garderel.cfg.heroFree m_heroFreeCfg;
        /// <summary>
        /// Builds a sliding window over the records with id &gt; 0, giving one entry per record.
        /// For records A, B, C the result is (null,A,B), (A,B,C), (B,C,null). The trailing
        /// NewSlot(null) shifts the last record into curr.
        /// </summary>
        public static List<GrowUpExp> __GroupUpExp<T>()
        {
            List<GrowUpExp> growUpExps = new List<GrowUpExp>();
            // Resets the window so entries from a previous call don't leak into the first entry's
            // prev.
            m_tmp = new GrowUpExp();
            List<cfg.playerExp> records = tab.playerExp.Inst().RecordList;
            for (int i = 0; i < records.Count; i++)
            {
                if (records[i].dp.id > 0)
                {
                    NewSlot(growUpExps, records[i]);
                }
            }
            NewSlot(growUpExps, null);
            return growUpExps;

        }
        /// <summary>
        /// Shifts the window one step: the old curr becomes prev and the old next becomes curr. An
        /// entry is emitted only once curr is filled, so the first call adds nothing. Each entry is
        /// a new object because m_tmp keeps changing.
        /// </summary>
        private static void NewSlot(List<GrowUpExp> growUpExps, cfg.playerExp expNew)
        {
            m_tmp.prev = m_tmp.curr;
            m_tmp.curr = m_tmp.next;
            m_tmp.next = expNew;
            if (m_tmp.curr != null)
            {
                growUpExps.Add(new GrowUpExp
                {
                    prev = m_tmp.prev,
                    curr = m_tmp.curr,
                    next = m_tmp.next,
                });
            }
        }

        /// <summary>
        /// Picks today's free-hero config id from the map that the HERO_GET getway entry points to.
        /// The index is the server day of week (Sunday = 0) modulo the list length, so with 3 ids a
        /// Wednesday (3) selects index 0.
        /// </summary>
        public static int HeroFreeId()
        {
            garderel.cfg.gmapdef gmapdefCfg = tab.gmapdef.Inst().Find(it => it.type == (int)eGetwayType.HERO_GET);
            garderel.cfg.map _mapCfg = tab.map.Inst().Find(gmapdefCfg.mapId);

            DateTime date = Util.TimerManager.twepoch.AddMilliseconds(TimerManager.Inst().serverTimeMs);
            int d = (int)date.DayOfWeek % _mapCfg.heroFreeIds.Length;

            return _mapCfg.heroFreeIds[d];
        }
        /// <summary>
        /// Returns every obj config of type t, sorted so that owned heroes come first, today's free
        /// heroes next and all others last. The statics must be set before sorting because the
        /// comparison reads them.
        /// </summary>
        public static List<garderel.cfg.obj> __SortSoldier(int t, List<int> owned)
        {
            m_owned = owned;
            garderel.cfg.gmapdef gmapdefCfg = tab.gmapdef.Inst().Find(it => it.type == (int)eGetwayType.HERO_GET);
            garderel.cfg.map _mapCfg = tab.map.Inst().Find(gmapdefCfg.mapId);

            DateTime date = Util.TimerManager.twepoch.AddMilliseconds(TimerManager.Inst().serverTimeMs);
            int d = (int)date.DayOfWeek % _mapCfg.heroFreeIds.Length;
            // Same day-of-week choice as HeroFreeId, but it stores the heroFree config whose
            // heroIds list decides rank 1.
            m_heroFreeCfg = garderel.tab.heroFree.Inst().Find(_mapCfg.heroFreeIds[d]);

            List<garderel.cfg.obj> soldierCfgs = garderel.tab.obj.Inst().FindAll(it => it.type == t);
            // Ties within a rank are broken by id, so for distinct ids the result doesn't depend
            // on the sort being stable.
            FEMath.SortFixUnityBugAndNotStable(soldierCfgs, (x, y) => HeroCompare(x.id, y.id));
            return soldierCfgs;

        }
        /// <summary>
        /// Ranks are owned 0, in m_heroFreeCfg.heroIds 1, otherwise 2, compared first by rank and
        /// then by id. With owned {5} and free {3}, the ids 3, 5, 7 sort as 5, 3, 7. An id that is
        /// both owned and free gets rank 0.
        /// </summary>
        public static int HeroCompare(int x, int y)
        {
            HeroFreeId();

            int x_v = 2;
            if (m_owned.Contains(x)) x_v = 0;
            else
            {
                if (Array.IndexOf(m_heroFreeCfg.heroIds, x) >= 0) x_v = 1;
            }
            int y_v = 2;
            if (m_owned.Contains(y)) y_v = 0;
            else
            {
                if (Array.IndexOf(m_heroFreeCfg.heroIds, y) >= 0) y_v = 1;
            }

            int c = x_v.CompareTo(y_v);
            if (c != 0) return c;
            return x.CompareTo(y);

        }

    }

    public class WaitHttpComplete : IYieldInstruction
    {
        /// <summary>
        /// Finishes only when the shared HTTP transport has nothing queued, nothing in flight and
        /// no pending guide patch.
        /// </summary>
        public bool done { get { return !HttpNetwork.http.IsSending(); } }
    }

    public class HttpNetwork : Singleton<HttpNetwork>
    {
        private static HttpUxp m_http = new HttpUxp();
        private static HttpWWW m_www = new HttpWWW();
        private static TcpNetwork m_pvp = new TcpNetwork();

        public static HttpUxp http { get { return m_http; } }
        public static TcpNetwork pvp { get { return m_pvp; } }
        public static HttpWWW www { get { return m_www; } }
    }

    public class HttpUxp : IHttpNetwork
    {
        private Net.UxpClient m_client;
        private int m_timeMs;
        private ushort m_sync;

        public HttpUxp()
        {
            // Random 16-bit starting value. It is incremented before each Start, so every session
            // passes a new sync value to the client.
            m_sync = (ushort)(Framework.rand.NextUInt() & 0xFFFF);
            m_client = new Net.UxpClient(0);
        }

        /// <summary>
        /// addr must be "ip:port" with a numeric IP literal, because IPAddress.Parse does not
        /// resolve host names. The base call resets the queue and hooks the frame update, and
        /// m_timeMs restarts the client's clock at 0.
        /// </summary>
        public void StartGame(string addr, Action<int> closeWhenExcept)
        {
            base.StartGame(closeWhenExcept);

            string[] info = addr.Split(':');
            string ip = info[0];
            int port = int.Parse(info[1]);
            m_timeMs = 0;
            m_client.Start(++m_sync, new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ip), port), UxpExcept);
        }

        public override void StopGame()
        {
            m_client.Stop();
            base.StopGame();
        }

        /// <summary>
        /// Maps client failures to close codes. Timeout gives 0, ActiveClose gives 101 and Error
        /// gives 102. Any other reason is ignored.
        /// </summary>
        private void UxpExcept(ReasonType reason)
        {
            switch (reason)
            {
                case ReasonType.Timeout: m_closeWhenExcept(0); break;
                case ReasonType.ActiveClose: m_closeWhenExcept(101); break;
                case ReasonType.Error: m_closeWhenExcept(102); break;
            }
        }

        /// <summary>
        /// Wraps the proto, plus the guide when one is given, in one HttpProto with a VERSION
        /// header. It encodes the result into the reused send buffer, which is cleared first so
        /// earlier requests don't stay in it.
        /// </summary>
        protected override void Send(object proto, object guide)
        {
            Logger.Instance.Info("Uxp http request : " + proto.GetType().ToString());
            HttpProto req = new HttpProto();
            req.headers.Add(new KeyValuePair<int, int>((int)HttpHead.VERSION, GamePath.versionId));
            req.protos.Add(proto);
            if (guide != null)
            {
                req.protos.Add(guide);
            }
            m_sendOs.SetLength(0);
            NetHelper.Encode(req, m_sendOs);

            m_client.Send(m_sendBs);
        }

        /// <summary>
        /// The base call runs first, so it can start a send or hit the 5 second timeout before
        /// replies are read. The client is driven by a clock that advances a fixed 25 ms per frame,
        /// not by real time.
        /// </summary>
        protected override void OnFrameUpdate()
        {
            base.OnFrameUpdate();
            try
            {
                m_timeMs += 25;
                IList<object> list = m_client.Update(m_timeMs);
                for (int i = 0, imax = list.Count; i < imax; ++i)
                {
                    object obj = list[i];
                    HttpProto rsp = obj as HttpProto;
                    if (rsp != null)
                    {
                        // Any HttpProto counts as the reply to the request in flight, which frees
                        // the queue for the next send.
                        OnRecv();

                        if (rsp.code == 0)
                        {
                            for (int k = 0; k < rsp.protos.Count; ++k)
                            {
                                Process(rsp.protos[k]);
                            }
                        }
                        else
                        {
                            // A nonzero code closes the session with that code and skips its
                            // protos.
                            m_closeWhenExcept(rsp.code);
                        }
                    }
                    else
                    {
                        // Objects that are not HttpProto wrappers are dispatched directly as
                        // protocols.
                        Process(obj);
                    }
                }
                list.Clear();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex.Message, ex);
                // Any exception while updating or dispatching closes the session with 106.
                m_closeWhenExcept(106);
            }
        }

        /// <summary>
        /// Replies arrive through m_client.Update in OnFrameUpdate, so there is nothing to poll
        /// here.
        /// </summary>
        protected override void CheckReceive() { }
    }

    public class HttpWWW : IHttpNetwork
    {
        private string m_addr;
        private UnityEngine.WWW www;

        public void StartGame(string addr, Action<int> closeWhenExcept)
        {
            base.StartGame(closeWhenExcept);
            m_addr = addr;
        }

        /// <summary>
        /// Encodes only proto into the reused send buffer and starts a POST of those bytes to the
        /// stored address. The pending WWW is then watched by CheckReceive.
        /// </summary>
        protected override void Send(object proto, object guide)
        {
            m_sendOs.SetLength(0);
            NetHelper.Encode(proto, m_sendOs);

            www = new UnityEngine.WWW(m_addr, m_sendBs.ToArray());
        }

        protected override void CheckReceive()
        {
            // OnRecv runs before Receive, so the in-flight slot is cleared even when the reply is
            // an error. The WWW is disposed and nulled so it is handled only once.
            if (www != null && www.isDone)
            {
                OnRecv();
                Receive(www);
                www.Dispose();
                www = null;
            }
        }

        /// <summary>
        /// A transport error closes with 102. A gzip body is inflated into the shared
        /// Zip.dangers_4M buffer, with length set to the inflated byte count. The MD5 check applies
        /// only when the CONTENT-MD5 header is present. A mismatch, or any exception in decoding,
        /// closes with 105.
        /// </summary>
        private void Receive(UnityEngine.WWW www)
        {
            if (www.error != null)
            {
                m_closeWhenExcept(102);
                return;
            }

            try
            {
                byte[] data = www.bytes;
                int offset = 0;
                int length = data.Length;

                string encoding = null;
                if (www.responseHeaders.TryGetValue("CONTENT-ENCODING", out encoding))
                {
                    if (encoding.ToUpper() == "GZIP")
                    {
                        length = UnZip(www.bytes, Zip.dangers_4M);
                        data = Zip.dangers_4M;
                    }
                }

                string md5;
                www.responseHeaders.TryGetValue("CONTENT-MD5", out md5);
                if (md5 == null || md5 == Crypt.GetMD5_32(data, offset, length))
                {
                    // Copies the body into the reused receive stream and rewinds it so Decode
                    // reads from the start.
                    m_recvOs.SetLength(0);
                    m_recvOs.Write(data, offset, length);
                    m_recvOs.Seek(0, System.IO.SeekOrigin.Begin);

                    Process(NetHelper.Decode(m_recvOs));
                }
                else
                {
                    m_closeWhenExcept(105);
                }
            }
            catch
            {
                m_closeWhenExcept(105);
            }
        }
    }

    /// <summary>
    /// Base transport with one request in flight at a time. m_protoSending is the request awaiting
    /// a reply, m_protoWaiting holds the rest in order, and m_guidePatch rides along with the next
    /// send. Subclasses implement Send and CheckReceive and must call OnRecv when a reply arrives.
    /// </summary>
    abstract public class IHttpNetwork
    {
        protected Action<int> m_closeWhenExcept;
        protected BlockStream m_sendBs = new BlockStream(1024);
        protected System.IO.MemoryStream m_recvBs = new System.IO.MemoryStream();
        protected CodeStream m_sendOs;
        protected CodeStream m_recvOs;
        protected CoroutineHelper coroutineHelper = new CoroutineHelper();

        private object m_protoSending;
        private object m_guidePatch;
        /// <summary>
        /// Real time of the last send. The 5 second timeout is measured from it, and OnRecv sets it
        /// to 0.
        /// </summary>
        private float m_sendAt;

        protected LinkedList<object> m_protoWaiting = new LinkedList<object>();
        /// <summary>
        /// The request whose reply was most recently received or timed out, as set in OnRecv.
        /// </summary>
        public object Rpc { get; protected set; }

        public IHttpNetwork()
        {
            m_sendOs = new CodeStream(m_sendBs);
            m_recvOs = new CodeStream(m_recvBs);
        }

        /// <summary>
        /// Clears any leftover queue and hooks OnFrameUpdate into TimerManager. StopGame clears the
        /// same state and unhooks it.
        /// </summary>
        protected void StartGame(Action<int> closeWhenExcept)
        {
            m_closeWhenExcept = closeWhenExcept;

            m_protoWaiting.Clear();
            m_guidePatch = null;
            m_protoSending = null;

            TimerManager.Inst().onFrameUpdate.Add(OnFrameUpdate);
        }

        public virtual void StopGame()
        {
            m_protoWaiting.Clear();
            m_guidePatch = null;
            m_protoSending = null;

            TimerManager.Inst().onFrameUpdate.Rmv(OnFrameUpdate);
        }

        /// <summary>
        /// Queues proto at the front so it goes out next. Like Communicate, it drops the proto
        /// silently when one of the same type is already queued or in flight.
        /// </summary>
        public void CommunicateImmediate(object proto)
        {
            if (!IsWaiting(proto.GetType()))
            {
                m_protoWaiting.AddFirst(proto);
            }
        }

        public void Communicate(object proto)
        {
            if (!IsWaiting(proto.GetType()))
            {
                m_protoWaiting.AddLast(proto);
            }
        }

        public void GuidePatch(object guide)
        {
            m_guidePatch = guide;
        }

        public bool IsGuidePatch()
        {
            return m_guidePatch != null;
        }

        /// <summary>
        /// True while a request is in flight, queued, or a guide patch is waiting to be sent.
        /// </summary>
        public bool IsSending()
        {
            return m_protoSending != null || m_protoWaiting.Count > 0 || m_guidePatch != null;
        }

        public bool IsWaiting(Type t)
        {
            if (m_protoSending != null && m_protoSending.GetType() == t) return true;
            for (var it = m_protoWaiting.First; it != null; it = it.Next)
            {
                if (it.Value.GetType() == t) return true;
            }
            return false;
        }

        protected void OnRecv()
        {
            Rpc = m_protoSending;
            m_sendAt = 0;
            m_protoSending = null;
            m_guidePatch = null;
        }

        protected abstract void Send(object proto, object guide = null);
        protected abstract void CheckReceive();

        /// <summary>
        /// Each frame sends at most one request. The queue head goes first, with any guide patch
        /// attached. If the queue is empty, the guide patch is sent on its own. While a request is
        /// in flight, a reply older than 5 seconds is dropped through OnRecv and the session closes
        /// with 101; otherwise the subclass polls for a reply.
        /// </summary>
        protected virtual void OnFrameUpdate()
        {
            if (m_protoSending == null)
            {
                if (m_protoWaiting.First != null)
                {
                    object proto = m_protoWaiting.First.Value;
                    m_protoWaiting.RemoveFirst();
                    m_sendAt = UnityEngine.Time.realtimeSinceStartup;
                    Send(m_protoSending = proto, m_guidePatch);
                }
                else if (m_guidePatch != null)
                {
                    m_sendAt = UnityEngine.Time.realtimeSinceStartup;
                    Send(m_protoSending = m_guidePatch);
                }
            }
            else
            {
                if ((m_sendAt > 0) && (UnityEngine.Time.realtimeSinceStartup - m_sendAt > 5))
                {
                    OnRecv();
                    m_closeWhenExcept(101);
                    return;
                }

                CheckReceive();
            }
        }

        /// <summary>
        /// Inflates the gzip data into temp and returns the total bytes written. Each Read fills
        /// from the current length onward, so the output ends up contiguous in temp.
        /// </summary>
        protected int UnZip(byte[] data, byte[] temp)
        {
            ICSharpCode.SharpZipLib.GZip.GZipInputStream gzi = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(new System.IO.MemoryStream(data));
            var length = 0;
            while (gzi.Available > 0)
            {
                length += gzi.Read(temp, length, temp.Length - length);
            }
            return length;
        }

        /// <summary>
        /// Logs and dispatches a single protocol object to its handler from ProtoImpls.manager.
        /// </summary>
        public static void Process(object proto, List<object> delays = null)
        {

            Logger.Instance.Info("Execute protocol : " + proto.ToString());
            garderel.vellabex.ProtoImpls.manager.GetImpl(proto, 0L).Process();
        }
    }
}
