// Stand-in for the game's servers (see Program.cs): the port's two doors. Over Uxp an HttpProto is a
// logic request, answered in one HttpProto; any other message is for the map server. Over HTTP a
// POST body is one logic message, answered with one message.
using System.Collections.Generic;
using System.IO;
using System.Net;
using Net;
using Util;

namespace GameServer
{
    class Server : UxpServer.IRecv
    {
        public const int Unknown = 404;

        readonly UxpServer m_uxp;
        readonly HttpListener m_http = new HttpListener();
        readonly Queue<HttpListenerContext> m_posts = new Queue<HttpListenerContext>();
        readonly BlockStream m_bs = new BlockStream(1024);
        readonly CodeStream m_os;
        long m_nowMs;

        public readonly Logic logic;
        public readonly MapServer map;

        public Server(int port)
        {
            m_os = new CodeStream(m_bs);
            logic = new Logic(this, "127.0.0.1:" + port);
            map = new MapServer(this);
            m_uxp = new UxpServer(port, 10000, this);
            m_http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_http.Start();
            m_http.BeginGetContext(OnPost, null);
        }

        void OnPost(System.IAsyncResult ar)
        {
            var ctx = m_http.EndGetContext(ar);
            lock (m_posts) m_posts.Enqueue(ctx);
            m_http.BeginGetContext(OnPost, null);
        }

        public void Update(long nowMs)
        {
            int deltaMs = (int)(nowMs - m_nowMs);
            m_nowMs = nowMs;
            m_uxp.Update(nowMs);
            lock (m_posts)
            {
                while (m_posts.Count > 0) Post(m_posts.Dequeue());
            }
            map.Update(deltaMs);
        }

        public void Send(INetUserToken token, object proto)
        {
            if (token == null || !token.valid) return;
            m_os.SetLength(0);
            NetHelper.Encode(proto, m_os);
            token.Send(m_bs);
        }

        void Post(HttpListenerContext ctx)
        {
            var body = new MemoryStream();
            ctx.Request.InputStream.CopyTo(body);
            body.Seek(0, SeekOrigin.Begin);
            var replies = new List<object>();
            object req = null;
            try { req = NetHelper.Decode(new CodeStream(body)); } catch { }
            if (req == null || !logic.Request(null, req, replies))
            {
                ctx.Response.StatusCode = Unknown;
                ctx.Response.Close();
                return;
            }
            var data = new MemoryStream();
            NetHelper.Encode(replies[0], new CodeStream(data));
            ctx.Response.Close(data.ToArray(), false);
        }

        IDispatch UxpServer.IRecv.Proto(INetUserToken token, object proto)
        {
            var req = proto as HttpProto;
            if (req == null)
            {
                map.Receive(token, proto);
                return null;
            }
            var rsp = new HttpProto();
            for (int i = 0; i < req.protos.Count; ++i)
            {
                if (!logic.Request(token, req.protos[i], rsp.protos))
                {
                    Logger.Instance.Warn("unknown request " + req.protos[i].GetType().Name);
                    rsp.code = Unknown;
                    rsp.protos.Clear();
                    break;
                }
            }
            Send(token, rsp);
            return null;
        }

        IDispatch UxpServer.IRecv.Linkbroken(long playerId, ReasonType reason)
        {
            logic.Linkbroken(playerId);
            map.Linkbroken(playerId);
            return null;
        }
    }
}
