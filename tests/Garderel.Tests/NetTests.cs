/*
 * Tests the network layer from the byte codecs up to live loopback links. It covers `CodeStream`
 * varints and `RawStream`, paging in `BlockStream`, message framing in `NetHelper` with the
 * `HttpProto`, `RouteProto`, `Rpc`, `LockStep` and `LockStepReconnect` envelopes, and
 * `Rpc.Manager` timeouts. It also drives reliable UDP (`UxpServer`/`UxpClient`) and the TCP
 * `TcpSelector` by pumping their update methods. The constructor installs one shared `Protos`
 * factory holding the envelopes and two test messages. `M(i)` is deterministic, so tests rebuild
 * the expected message rather than storing it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Net;
using Util;
using Xunit;

namespace Garderel.Tests
{
    public class NetTests
    {
        // A wire message with every kind of field the codecs carry.
        public sealed class Msg : ISerializable
        {
            public int i;
            public long l;
            public string s;
            public bool b;
            public byte[] data;

            /// <summary>
            /// Fields are written in the same order `Read` reads them; changing either order alone
            /// breaks decoding.
            /// </summary>
            public void Write(IStream os)
            {
                os.WriteInt32(i);
                os.WriteInt64(l);
                os.WriteString(s);
                os.WriteBoolean(b);
                os.WriteBytes(data);
            }

            public void Read(IStream os)
            {
                i = os.ReadInt32();
                l = os.ReadInt64();
                s = os.ReadString();
                b = os.ReadBoolean();
                data = os.ReadBytes();
            }
        }

        // Registered, but its body cannot be written.
        public sealed class BadMsg : ISerializable
        {
            /// <summary>
            /// One int is written before the throw, so the stream already holds partial output when
            /// encoding fails.
            /// </summary>
            public void Write(IStream os) { os.WriteInt32(1); throw new InvalidOperationException("cannot write"); }
            public void Read(IStream os) { }
        }

        /// <summary>
        /// Ids under which the two test message types are registered.
        /// </summary>
        const int MsgPid = 1000, BadPid = 1001;
        /// <summary>
        /// Guards the check-and-replace of the static `NetHelper.factory` when test constructors
        /// run on several threads.
        /// </summary>
        static readonly object s_lock = new object();

        // As the program boots: NetHelper.factory = new Protos(null), then the registry (the envelopes
        // as ProtoReg registers them, then the messages).
        public NetTests()
        {
            Boot.Init();
            lock (s_lock)
            {
                var p = NetHelper.factory as Protos;
                // If the factory is already a `Protos` with `Msg` at its id, registration was done
                // by an earlier instance and is skipped.
                if (p != null && p.GetIDUseType(typeof(Msg)) == MsgPid) return;
                NetHelper.factory = new Protos(null);
                Protos.manager.Register(HttpProto.PID, typeof(HttpProto));
                Protos.manager.Register(Rpc.PID, typeof(Rpc));
                Protos.manager.Register(RouteProto.PID, typeof(RouteProto));
                Protos.manager.Register(LockStep.PID, typeof(LockStep));
                Protos.manager.Register(LockStepReconnect.PID, typeof(LockStepReconnect));
                Protos.manager.Register(MsgPid, typeof(Msg));
                Protos.manager.Register(BadPid, typeof(BadMsg));
            }
        }

        /// <summary>
        /// Builds a message whose every field derives from `i`. For example, `M(3)` gives `i=-3`,
        /// `l=3298534883328`, `s="méssage 3"`, `b=true` and `data={3,10,17}`. `M(4)` has a null
        /// string, a null array and `b=false`. The `bytes` argument sets the array length, and its
        /// bytes wrap past 255.
        /// </summary>
        static Msg M(int i, int bytes = 3)
        {
            return new Msg
            {
                i = -i,
                l = (long)i << 40,
                s = i % 2 == 0 ? null : "m\u00e9ssage " + i,
                b = i % 3 == 0,
                data = i % 4 == 0 ? null : Enumerable.Range(0, bytes).Select(x => (byte)(x * 7 + i)).ToArray(),
            };
        }

        static void AssertMsg(Msg expected, object actual)
        {
            var m = Assert.IsType<Msg>(actual);
            Assert.Equal(expected.i, m.i);
            Assert.Equal(expected.l, m.l);
            Assert.Equal(expected.s, m.s);
            Assert.Equal(expected.b, m.b);
            // xUnit compares byte arrays by content, and two nulls count as equal.
            Assert.Equal(expected.data, m.data);
        }

        static byte[] Encode(object proto)
        {
            var ms = new MemoryStream();
            NetHelper.Encode(proto, new CodeStream(ms));
            return ms.ToArray();
        }

        // LockStep and RouteProto write their own pid, so they are written directly.
        static byte[] WriteDirect(ISerializable proto)
        {
            var ms = new MemoryStream();
            proto.Write(new CodeStream(ms));
            return ms.ToArray();
        }

        static object Decode(byte[] bytes)
        {
            var ms = new MemoryStream(bytes);
            object ret = NetHelper.Decode(new CodeStream(ms));
            // The decoder must stop exactly at the end of the buffer.
            Assert.Equal(ms.Length, ms.Position);
            return ret;
        }

        // ---- Streams ----

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CodecsRoundTripEveryMember(bool raw)
        {
            // Values sit on varint byte boundaries (127/128) and at both ends of the range.
            int[] ints = { 0, 1, -1, 127, 128, int.MaxValue, int.MinValue };
            long[] longs = { 0, -1, 1L << 40, long.MaxValue, long.MinValue };
            string[] strings = { null, "", "word \u4e16\u754c" };
            byte[][] arrays = { null, new byte[0], new byte[] { 0, 255, 128 } };

            var ms = new MemoryStream();
            // The same sequence goes through either codec, chosen by the theory argument.
            IStream w = raw ? (IStream)new RawStream(ms) : new CodeStream(ms);
            foreach (int v in ints) w.WriteInt32(v);
            foreach (long v in longs) w.WriteInt64(v);
            w.WriteBoolean(true);
            w.WriteBoolean(false);
            foreach (string v in strings) w.WriteString(v);
            foreach (byte[] v in arrays) w.WriteBytes(v);
            // Writes only bytes 1 and 2 of the array, which read back as a standalone array {8,
            // 7}.
            w.WriteBytes(new byte[] { 9, 8, 7, 6 }, 1, 2);
            // A fixed-point value must keep its raw inner long through both codecs.
            w.WriteFixed(FEFixed.InnerNew(-123456789012L));

            ms.Position = 0;
            IStream r = raw ? (IStream)new RawStream(ms) : new CodeStream(ms);
            foreach (int v in ints) Assert.Equal(v, r.ReadInt32());
            foreach (long v in longs) Assert.Equal(v, r.ReadInt64());
            Assert.True(r.ReadBoolean());
            Assert.False(r.ReadBoolean());
            foreach (string v in strings) Assert.Equal(v, r.ReadString());
            foreach (byte[] v in arrays) Assert.Equal(v, r.ReadBytes());
            Assert.Equal(new byte[] { 8, 7 }, r.ReadBytes());
            Assert.Equal(-123456789012L, r.ReadFixed().Inner());
            Assert.Equal(ms.Length, ms.Position);
            // Reading past the end throws `EndOfStreamException` rather than returning a default.
            Assert.Throws<EndOfStreamException>(() => r.ReadInt32());
        }

        [Fact]
        public void CodeStreamVarintSizesAndBadInput()
        {
            // Values just under and over each 7-bit boundary, from one byte (127) to two (128) and
            // on up, plus negatives.
            int[] values = { 0, 127, 128, 16383, 16384, 2097151, 2097152, 268435455, 268435456, int.MaxValue, -1, int.MinValue };
            foreach (int v in values)
            {
                var ms = new MemoryStream();
                new CodeStream(ms).WriteInt32(v);
                // `SIZEOF` must predict exactly the bytes `WriteInt32` produces.
                Assert.Equal(ms.Length, CodeStream.SIZEOF(v));
            }
            // -1 takes the maximum five bytes, so negative ints get no short encoding.
            Assert.Equal(5, CodeStream.SIZEOF(-1));

            // An over-long varint and a length running past the data are refused.
            Assert.Throws<InvalidDataException>(() => new CodeStream(new MemoryStream(Enumerable.Repeat((byte)0x80, 11).ToArray())).ReadInt64());
            // The length prefix says 5 bytes, but only 2 follow.
            Assert.Throws<EndOfStreamException>(() => new CodeStream(new MemoryStream(new byte[] { 5, 1, 2 })).ReadBytes());
        }

        [Fact]
        public void CodeStreamSetLengthZeroRewindsAndDisposeLeavesBaseOpen()
        {
            var ms = new MemoryStream();
            using (var cs = new CodeStream(ms))
            {
                cs.WriteInt32(300);
                cs.WriteString("gone");
                ((IStream)cs).SetLength(0);
                // Truncating to zero also moves the position back to the start.
                Assert.Equal(0, cs.Position);
                cs.WriteInt32(5);
            }
            // Only the byte written after truncation remains; the 300 and the string are gone.
            Assert.Equal(new byte[] { 5 }, ms.ToArray());
            // The base stream is still writable after the `CodeStream` was disposed.
            ms.WriteByte(6);
            ms.Position = 0;
            Assert.Equal(5, new CodeStream(ms).ReadInt32());
        }

        [Fact]
        public void BlockStreamSpansBlocks()
        {
            byte[] data = Enumerable.Range(1, 10).Select(x => (byte)x).ToArray();
            // With 4-byte blocks, 10 bytes fill blocks of 4, 4 and 2.
            var bs = new BlockStream(4);
            bs.Write(data, 0, 3);
            bs.Write(data, 3, 7);
            Assert.Equal(10, bs.Length);
            Assert.Equal(data, bs.ToArray());

            var pages = new List<(int count, int current, int max)>();
            bs.Visit((buffer, count, page) => pages.Add((count, page.current, page.max)));
            // `Visit` reports each block's used count with its index and the block total.
            Assert.Equal(new[] { (4, 0, 3), (4, 1, 3), (2, 2, 3) }, pages);

            var buf = new byte[5];
            // Seeking 7 back from length 10 puts the position at 3. The read then returns bytes 4
            // to 8, then the last 2, then 0 at the end.
            bs.Seek(-7, SeekOrigin.End);
            Assert.Equal(5, bs.Read(buf, 0, 5));
            Assert.Equal(data.Skip(3).Take(5), buf);
            Assert.Equal(2, bs.Read(buf, 0, 5));
            Assert.Equal(0, bs.Read(buf, 0, 5));

            bs.SetLength(0);
            // Truncating to zero also resets the position.
            Assert.Equal(0, bs.Position);
            bs.Write(new byte[] { 42 }, 0, 1);
            Assert.Equal(new byte[] { 42 }, bs.ToArray());

            // Growing and writing past the end show zeros, not the old bytes still in the blocks.
            bs.SetLength(6);
            // Seeking to 9 past the length of 6 and writing extends the stream to 10, with the gap
            // reading as zeros.
            bs.Seek(9, SeekOrigin.Begin);
            bs.Write(new byte[] { 7 }, 0, 1);
            Assert.Equal(new byte[] { 42, 0, 0, 0, 0, 0, 0, 0, 0, 7 }, bs.ToArray());
        }

        // ---- Proto codec and envelopes ----

        [Fact]
        public void RegisteredMessageEncodesAndDecodes()
        {
            // Messages 1 to 4 cover null and non-null strings, null and non-null arrays, and both
            // booleans.
            for (int i = 1; i <= 4; ++i) AssertMsg(M(i), Decode(Encode(M(i))));
        }

        // A message whose body fails to write leaves nothing half-written for the caller to send,
        // and the stream takes the next message from its start.
        [Fact]
        public void FailedEncodeLeavesNothingToSend()
        {
            var ms = new MemoryStream();
            var cs = new CodeStream(ms);
            NetHelper.Encode(new BadMsg(), cs);
            // The failed write left no bytes in the base stream.
            Assert.Equal(0, ms.Length);
            // The same `CodeStream` is reused, and the next message starts at offset 0.
            NetHelper.Encode(M(5), cs);
            AssertMsg(M(5), Decode(ms.ToArray()));
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(404, 0)]
        public void HttpProtoCarriesSeveralMessages(int code, int oper)
        {
            // The non-zero code case shows the envelope then carries no headers or messages.
            var http = new HttpProto { code = code, oper = oper };
            http.headers.Add(new KeyValuePair<int, int>(1, 2));
            http.headers.Add(new KeyValuePair<int, int>(3, -4));
            // The 2000-byte array makes one inner message far larger than the others.
            http.protos.AddRange(new object[] { M(1), M(2), M(3, 2000) });

            var ms = new MemoryStream();
            var cs = new CodeStream(ms);
            NetHelper.Encode(http, cs);
            NetHelper.Encode(M(9), cs); // the next message in the same stream
            ms.Position = 0;

            // Decoding reads through the same `CodeStream` after the base stream is rewound.
            var back = Assert.IsType<HttpProto>(NetHelper.Decode(cs));
            Assert.Equal(code, back.code);
            if (code == 0)
            {
                Assert.Equal(oper, back.oper);
                Assert.Equal(http.headers, back.headers);
                Assert.Equal(3, back.protos.Count);
                AssertMsg(M(1), back.protos[0]);
                AssertMsg(M(2), back.protos[1]);
                AssertMsg(M(3, 2000), back.protos[2]);
            }
            else
            {
                Assert.Empty(back.headers);
                Assert.Empty(back.protos);
            }
            // The next message decodes right after the envelope, so the envelope consumed exactly
            // its own bytes in both code cases.
            AssertMsg(M(9), NetHelper.Decode(cs));
            Assert.Equal(ms.Length, ms.Position);
        }

        [Fact]
        public void RouteProtoDecodesWhatItWrites()
        {
            // The player id is beyond the int range, so the long field is checked.
            const long player = 1234567890123L;
            byte[] bytes = WriteDirect(new RouteProto { playerId = player, proto = M(3) });
            var back = Assert.IsType<RouteProto>(Decode(bytes));
            Assert.Equal(player, back.playerId);
            AssertMsg(M(3), back.proto);
        }

        // ---- Rpc ----

        [Fact]
        public void RpcAnswerFindsItsRequest()
        {
            // With `(0, 100)`, each entry falls due 100 ms after the time last given to `Update`
            // (0 at first), as traced in the timeout test.
            var mgr = new Rpc.Manager(0, 100);
            Rpc ask = mgr.AddRpc(77, M(1), null);
            Rpc other = mgr.AddRpc(78, M(2), null);
            // Each `AddRpc` gets its own serial id, which the answer uses to find its request.
            Assert.NotEqual(ask.serialId, other.serialId);

            var req = Assert.IsType<Rpc>(Decode(Encode(ask)));
            Assert.True(req.request);
            Assert.Equal(ask.serialId, req.serialId);
            Assert.Equal(77, req.askId);
            AssertMsg(M(1), req.data);

            // `MakeResp` builds the reply from the request's serial and ask ids; it decodes with
            // `request` false.
            var answer = Assert.IsType<Rpc>(Decode(Encode(Rpc.MakeResp(M(10), req.serialId, req.askId))));
            Assert.False(answer.request);
            AssertMsg(M(10), answer.data);
            // A matched answer returns the pending request and removes it, so the same answer
            // again yields null.
            Assert.Same(ask, mgr.Receive(answer));
            Assert.Null(mgr.Receive(answer));
            // An answer that never went through the codec matches the same way.
            Assert.Same(other, mgr.Receive(Rpc.MakeResp(M(11), other.serialId, other.askId)));
        }

        [Fact]
        public void RpcManagerTimesOutOnlyExpiredEntries()
        {
            var mgr = new Rpc.Manager(0, 100);
            Rpc a = mgr.AddRpc(1, M(1), null);     // due at 100
            // `Update` also advances the manager's time, so entries added after this call fall due
            // at 150.
            mgr.Update(50, r => Assert.Fail("nothing is due at 50"));
            Rpc b = mgr.AddRpc(2, M(2), null);     // due at 150
            Rpc c = mgr.AddRpc(3, M(3), null);     // due at 150
            Rpc d = mgr.AddRpc(4, M(4), null);     // due at 150

            var timedOut = new List<Rpc>();
            mgr.Update(100, timedOut.Add);
            // At 100, only the entry due at 100 times out.
            Assert.Equal(new[] { a }, timedOut);
            Rpc e = mgr.AddRpc(5, M(5), null);     // due at 200

            // The callback for b answers c while the walk is on b: c must not time out as well.
            timedOut.Clear();
            mgr.Update(150, r =>
            {
                timedOut.Add(r);
                // A `Receive` from inside the timeout callback removes c before the walk reaches
                // it.
                if (r == b) Assert.Same(c, mgr.Receive(Rpc.MakeResp(M(0), c.serialId, 0)));
            });
            // The remaining due entries time out in the order they were added.
            Assert.Equal(new[] { b, d }, timedOut);
            // A timed-out entry is gone, so its late answer finds nothing.
            Assert.Null(mgr.Receive(Rpc.MakeResp(M(0), a.serialId, 0)));
            // An entry due at 200 is still pending after the update at 150.
            Assert.Same(e, mgr.Receive(Rpc.MakeResp(M(0), e.serialId, 0)));
        }

        // ---- Lock-step ----

        static LockStep MakeLockStep(int stepId, int payload)
        {
            // Odd ids set `_tagResync`. The first step holds two messages, the first sized by
            // `payload`, and the second step holds none, so an empty list is also covered.
            var ls = new LockStep { stepId = stepId, randSeed = -stepId, uId = 9, _tagResync = stepId % 2 == 1 };
            ls.steps.Add(new LockStep.Step { playerId = 11, protos = { M(stepId, payload), M(stepId + 1) } });
            ls.steps.Add(new LockStep.Step { playerId = -12 });
            return ls;
        }

        /// <summary>
        /// Compares every envelope field and each nested `Msg` in each step.
        /// </summary>
        static void AssertLockStep(LockStep expected, object actual)
        {
            var ls = Assert.IsType<LockStep>(actual);
            Assert.Equal(expected.stepId, ls.stepId);
            Assert.Equal(expected.randSeed, ls.randSeed);
            Assert.Equal(expected.uId, ls.uId);
            Assert.Equal(expected._tagResync, ls._tagResync);
            Assert.Equal(expected.steps.Count, ls.steps.Count);
            for (int i = 0; i < ls.steps.Count; ++i)
            {
                Assert.Equal(expected.steps[i].playerId, ls.steps[i].playerId);
                Assert.Equal(expected.steps[i].protos.Count, ls.steps[i].protos.Count);
                for (int j = 0; j < ls.steps[i].protos.Count; ++j)
                    AssertMsg((Msg)expected.steps[i].protos[j], ls.steps[i].protos[j]);
            }
        }

        [Fact]
        public void LockStepWrittenDirectlyDecodes()
        {
            var ls = MakeLockStep(300, 3);
            AssertLockStep(ls, Decode(WriteDirect(ls)));
        }

        [Fact]
        public void LockStepReconnectReplaysStepsInOrder()
        {
            LockStep[] steps = Enumerable.Range(100, 5).Select(id => MakeLockStep(id, 3)).ToArray();
            byte[][] encoded = steps.Select(WriteDirect).ToArray();

            var rc = new LockStepReconnect();
            // Starts the buffer with step 100. Each `Write` appends the next id's bytes and
            // returns true while they fit, and `end` tracks the last id written.
            rc.Initialize(100, encoded[0], encoded[0].Length);
            for (int i = 1; i < steps.Length; ++i) Assert.True(rc.Write(100 + i, encoded[i], encoded[i].Length));
            Assert.Equal(104, rc.end);

            // Only the first `rc.length` bytes of the buffer are decoded.
            var back = Assert.IsType<LockStepReconnect>(NetHelper.Decode(new CodeStream(new MemoryStream(rc.buffer, 0, rc.length))));
            Assert.Equal(steps.Length, back.steps.Count);
            for (int i = 0; i < steps.Length; ++i) AssertLockStep(steps[i], back.steps[i]);

            // length is what the buffer holds: the envelope's pid and count, then each step without its pid.
            int written = CodeStream.SIZEOF(LockStepReconnect.PID) + 1 + encoded.Sum(e => e.Length - CodeStream.SIZEOF(LockStep.PID));
            // Five steps fit in a one-byte count, which gives the `+ 1`.
            Assert.Equal(written, rc.length);
        }

        [Theory]
        [InlineData(false)] // empty steps: stops at 127, the most a one-byte count holds
        [InlineData(true)]  // big steps: stops before the buffer's MAX bytes
        public void LockStepReconnectRefusesWhenFull(bool big)
        {
            // Small steps hit the count limit first; steps with 300-byte payloads hit the buffer
            // size first.
            Func<int, LockStep> make = id => big ? MakeLockStep(id, 300) : new LockStep { stepId = id, randSeed = id, uId = 1 };
            var rc = new LockStepReconnect();
            var kept = new List<LockStep> { make(0) };
            byte[] first = WriteDirect(kept[0]);
            rc.Initialize(0, first, first.Length);
            while (true)
            {
                LockStep ls = make(kept.Count);
                byte[] bytes = WriteDirect(ls);
                // A refused write ends the loop, and that step is not kept.
                if (!rc.Write(ls.stepId, bytes, bytes.Length)) break;
                kept.Add(ls);
                Assert.True(kept.Count <= 127);
            }
            // With big steps, at least two fit but fewer than the 127 the count allows.
            if (big) Assert.InRange(kept.Count, 2, 126);
            else Assert.Equal(127, kept.Count);
            // Ids start at 0, so the last accepted id is one less than the count.
            Assert.Equal(kept.Count - 1, rc.end);

            // Decodes from the whole buffer rather than `rc.length`, without checking that all
            // bytes were used.
            var back = Assert.IsType<LockStepReconnect>(NetHelper.Decode(new CodeStream(new MemoryStream(rc.buffer))));
            Assert.Equal(kept.Count, back.steps.Count);
            for (int i = 0; i < kept.Count; ++i) AssertLockStep(kept[i], back.steps[i]);
        }

        // ---- Reliable UDP ----

        class Recv : UxpServer.IRecv
        {
            /// <summary>
            /// Each received message is recorded with the token it came in on.
            /// </summary>
            public readonly List<(INetUserToken token, object proto)> protos = new List<(INetUserToken, object)>();
            /// <summary>
            /// Each broken link is recorded with the player id bound to it and the reason.
            /// </summary>
            public readonly List<(long playerId, ReasonType reason)> broken = new List<(long, ReasonType)>();
            public IDispatch Proto(INetUserToken token, object proto) { protos.Add((token, proto)); return null; }
            public IDispatch Linkbroken(long playerId, ReasonType reason) { broken.Add((playerId, reason)); return null; }
        }

        /// <summary>
        /// A loopback UDP client and server pair. The port is found by binding a throwaway socket
        /// to port 0 and releasing it. `Step` updates the client (unless `pumpClient` is false) and
        /// then the server, using one stopwatch as the clock for both.
        /// </summary>
        sealed class Link : IDisposable
        {
            public readonly Stopwatch clock = Stopwatch.StartNew();
            public readonly Recv recv = new Recv();
            public readonly List<object> clientGot = new List<object>();
            public readonly List<ReasonType> clientClosed = new List<ReasonType>();
            public readonly int port;
            public readonly UxpServer server;
            public readonly UxpClient client = new UxpClient();
            public bool pumpClient = true;

            public Link(int keepAliveMs)
            {
                using (var probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    probe.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                    port = ((IPEndPoint)probe.LocalEndPoint).Port;
                }
                server = new UxpServer(port, keepAliveMs, recv);
                // Close reasons reported to the client are collected in `clientClosed`.
                client.Start(0x1234, new IPEndPoint(IPAddress.Loopback, port), clientClosed.Add);
            }

            public void Send(object proto)
            {
                var ms = new MemoryStream();
                NetHelper.Encode(proto, new CodeStream(ms));
                // `GetBuffer` is sent with the stream length, so only the written bytes go out,
                // without a copy.
                client.Send(ms.GetBuffer(), 0, (int)ms.Length);
            }

            public void Step()
            {
                // `client.Update` returns the messages that arrived since the last call.
                if (pumpClient) clientGot.AddRange(client.Update(clock.ElapsedMilliseconds));
                server.Update(clock.ElapsedMilliseconds);
            }

            /// <summary>
            /// Steps the link with 1 ms sleeps until `done` holds. It returns false if `limitMs`
            /// passes first, which the tests assert against.
            /// </summary>
            public bool PumpUntil(Func<bool> done, int limitMs = 3000)
            {
                long end = clock.ElapsedMilliseconds + limitMs;
                while (!done())
                {
                    if (clock.ElapsedMilliseconds > end) return false;
                    Step();
                    Thread.Sleep(1);
                }
                return true;
            }

            public void Dispose()
            {
                client.Dispose();
                server.Close();
            }
        }

        [Fact]
        public void UxpDeliversInOrderBothWaysWithFragments()
        {
            using (var link = new Link(5000))
            {
                Msg[] sent = { M(1), M(2), M(3, 5000), M(5), M(6) }; // M(3, 5000) spans four datagrams
                foreach (Msg m in sent) link.Send(m);
                // After waiting, the count must be exact and the messages in send order, fragments
                // reassembled.
                Assert.True(link.PumpUntil(() => link.recv.protos.Count >= sent.Length));
                Assert.Equal(sent.Length, link.recv.protos.Count);
                for (int i = 0; i < sent.Length; ++i) AssertMsg(sent[i], link.recv.protos[i].proto);

                INetUserToken token = link.recv.protos[0].token;
                // Every message from one client arrives with the same token.
                Assert.All(link.recv.protos, p => Assert.Same(token, p.token));
                // Binds a player id to the link; that id is what `Linkbroken` would report.
                token.BindPlayer(42);

                // Replies through the token: raw bytes, then a BlockStream of several blocks.
                byte[] small = Encode(M(7));
                token.Send(small, 0, small.Length);
                var bs = new BlockStream(1024);
                // With 1024-byte blocks, the 3000-byte message spans several blocks of the
                // `BlockStream`.
                NetHelper.Encode(M(9, 3000), new CodeStream(bs));
                token.Send(bs);

                Assert.True(link.PumpUntil(() => link.clientGot.Count >= 2));
                Assert.Equal(2, link.clientGot.Count);
                AssertMsg(M(7), link.clientGot[0]);
                AssertMsg(M(9, 3000), link.clientGot[1]);
                Assert.Empty(link.recv.broken);
                Assert.Empty(link.clientClosed);
            }
        }

        [Fact]
        public void UxpCloseReasons()
        {
            // Client Stop: the client reports Norm; the server hears nothing more and times out.
            using (var link = new Link(300))
            {
                link.Send(M(1));
                Assert.True(link.PumpUntil(() => link.recv.protos.Count == 1));
                link.recv.protos[0].token.BindPlayer(42);
                // `Stop` reports `Norm` at once, before any pumping.
                link.client.Stop();
                Assert.Equal(new[] { ReasonType.Norm }, link.clientClosed);
                // The client is no longer updated, so the server hears silence and times out after
                // its 300 ms keep-alive, reporting the bound id 42.
                link.pumpClient = false;
                Assert.True(link.PumpUntil(() => link.recv.broken.Count > 0));
                Assert.Equal(new[] { (42L, ReasonType.Timeout) }, link.recv.broken);
            }

            // Server CloseSafely: the last reply still arrives, the server reports Norm, and the
            // client, whose next message is never acknowledged, gives up with Timeout.
            using (var link = new Link(5000))
            {
                link.Send(M(1));
                Assert.True(link.PumpUntil(() => link.recv.protos.Count == 1));
                INetUserToken token = link.recv.protos[0].token;
                token.BindPlayer(43);
                byte[] bye = Encode(M(2));
                token.Send(bye, 0, bye.Length);
                // `CloseSafely` marks the token invalid at once, while the reply queued before it
                // is still delivered.
                token.CloseSafely();
                Assert.False(token.valid);
                Assert.True(link.PumpUntil(() => link.recv.broken.Count > 0));
                Assert.Equal(new[] { (43L, ReasonType.Norm) }, link.recv.broken);
                Assert.Single(link.clientGot);
                AssertMsg(M(2), link.clientGot[0]);

                link.Send(M(3));
                // The limit is longer than the default 3000 ms to leave room for the client's
                // timeout.
                Assert.True(link.PumpUntil(() => link.clientClosed.Count > 0, 6000));
                Assert.Equal(new[] { ReasonType.Timeout }, link.clientClosed);
                // The server never passed on the message sent after the close.
                Assert.Single(link.recv.protos);
            }
        }

        // A closed server frees its port for the next one.
        [Fact]
        public void UxpServerCloseFreesThePort()
        {
            var link = new Link(5000);
            link.Dispose();
            // The test passes if a second server on the recorded port constructs and closes
            // without throwing.
            new UxpServer(link.port, 5000, new Recv()).Close();
        }

        [Fact]
        public void UxpLinkClosesWithErrorOnBadMessage()
        {
            using (var link = new Link(5000))
            {
                link.Send(M(1));
                Assert.True(link.PumpUntil(() => link.recv.protos.Count == 1));
                link.recv.protos[0].token.BindPlayer(44);

                // A message that does not decode, with another behind it in the same update:
                // the link closes with Error and the server goes on.
                var ms = new MemoryStream();
                // An id with no registered type and no body is written, so the server cannot
                // decode it.
                new CodeStream(ms).WriteInt32(999999);
                link.client.Send(ms.ToArray(), 0, (int)ms.Length);
                link.Send(M(2));
                // One client update sends both messages together, and the sleep lets them reach
                // the server.
                link.client.Update(link.clock.ElapsedMilliseconds);
                Thread.Sleep(50);
                // The client stops updating, so only the server's handling of the bad message is
                // observed.
                link.pumpClient = false;
                Assert.True(link.PumpUntil(() => link.recv.broken.Count > 0));
                Assert.Equal(new[] { (44L, ReasonType.Error) }, link.recv.broken);
                // Only the first message was passed on; the valid one behind the bad message was
                // dropped with the link.
                Assert.Single(link.recv.protos);
            }
        }

        // ---- TCP select server ----

        [Fact]
        public void TcpSelectorAcceptsEchoesAndReportsClose()
        {
            int port;
            // Finds a free TCP port by starting a listener on port 0 and stopping it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var selector = new TcpSelector();
            var connects = new List<int>();
            var received = new List<(int session, byte[] data)>();
            var disconnects = new List<int>();
            int shutdowns = 0;
            selector.onConnect.Add(connects.Add);
            selector.onDataReceive.Add((id, data) => received.Add((id, data)));
            selector.onDisconnect.Add(disconnects.Add);
            selector.onShutDown.Add(() => ++shutdowns);
            selector.Start(port);

            // Drives `selector.Receive` until the condition holds or 3 s pass, then returns the
            // condition.
            Func<Func<bool>, bool> pump = done =>
            {
                var sw = Stopwatch.StartNew();
                while (!done() && sw.ElapsedMilliseconds < 3000) { selector.Receive(); Thread.Sleep(1); }
                return done();
            };

            byte[] payload = Enumerable.Range(0, 300).Select(x => (byte)x).ToArray();
            using (var v4 = new TcpClient(AddressFamily.InterNetwork))
            using (var v6 = new TcpClient(AddressFamily.InterNetworkV6))
            {
                v4.Connect(IPAddress.Loopback, port);
                Assert.True(pump(() => connects.Count == 1));
                v6.Connect(IPAddress.IPv6Loopback, port); // the IPv6 listener
                Assert.True(pump(() => connects.Count == 2));
                // Sessions are numbered 1 and 2 in accept order.
                Assert.Equal(new[] { 1, 2 }, connects);

                v4.GetStream().Write(payload, 0, payload.Length);
                // TCP may deliver the 300 bytes in several callbacks, so the lengths are summed
                // and the chunks joined in order.
                Assert.True(pump(() => received.Sum(r => r.data.Length) >= payload.Length));
                Assert.All(received, r => Assert.Equal(1, r.session));
                Assert.Equal(payload, received.SelectMany(r => r.data).ToArray());

                selector.Send(1, payload);
                var echo = new byte[payload.Length];
                v4.GetStream().ReadTimeout = 3000;
                int got = 0;
                // Reads in a loop, since one `Read` may return only part of the echo.
                while (got < echo.Length)
                {
                    int n = v4.GetStream().Read(echo, got, echo.Length - got);
                    Assert.True(n > 0);
                    got += n;
                }
                Assert.Equal(payload, echo);

                v4.Close();
                // Closing the IPv4 client reports only its session, 1.
                Assert.True(pump(() => disconnects.Count == 1));
                Assert.Equal(new[] { 1 }, disconnects);
            }
            selector.Dispose();
            // Disposing the selector fires `onShutDown` exactly once.
            Assert.Equal(1, shutdowns);
        }
    }
}
