/*
 * Round-trips every registered message type through the wire codec, and checks the message
 * registry's allocation cache and handler dispatch. `Make` and `Fill` build messages by
 * reflection. They share the `m_next` counter, so every generated value differs within one test
 * instance. `Encode` and `Decode` pass messages through `NetHelper` over a `CodeStream`.
 * `AssertSame` then compares the original and the decoded copy property by property. The
 * constructor runs `Boot.Init` and then `ProtoReg.Setup`, and each test uses the `Protos` that
 * setup returns for id lookups and for `Alloc`/`Free`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using garderel.vellabex;
using Net;
using Util;
using Xunit;

namespace Garderel.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// Registry returned by `ProtoReg.Setup`; it maps ids to types and back, and allocates and
        /// frees message instances.
        /// </summary>
        readonly Protos m_protos;

        public MessageTests()
        {
            // xUnit builds a new instance for each test, so this setup runs again before every
            // test.
            Boot.Init();
            m_protos = ProtoReg.Setup();
        }

        // Every value different, every other string null, every list two long, sub-records filled
        // a few levels down.
        int m_next;

        /// <summary>
        /// Bumps the counter before choosing a value, so even the skipped record types at depth
        /// over 4 consume a number.
        /// </summary>
        object Make(Type type, int depth)
        {
            ++m_next;
            if (type == typeof(int)) return m_next;
            // Shifting by 33 pushes the value past the int range, e.g. counter 3 gives
            // -25769803776.
            if (type == typeof(long)) return -((long)m_next << 33);
            if (type == typeof(bool)) return m_next % 2 == 0;
            // Even counts give null and odd counts give a non-ASCII string, so both cases pass
            // through the codec.
            if (type == typeof(string)) return m_next % 2 == 0 ? null : "文" + m_next;
            // Each array has the edge bytes 0 and 255 around the counter byte.
            if (type == typeof(byte[])) return m_next % 2 == 0 ? null : new byte[] { 0, (byte)m_next, 255 };
            // Picks an enum member by counter modulo the member count, so repeated fields cycle
            // through the values.
            if (type.IsEnum) { var values = Enum.GetValues(type); return values.GetValue(m_next % values.Length); }
            // Records only nest five levels deep, which ends recursion for types that contain
            // themselves; deeper sub-records stay null.
            if (depth > 4) return null;
            object value = Activator.CreateInstance(type);
            Fill(value, depth + 1);
            return value;
        }

        /// <summary>
        /// Sets every public writable property of a record and appends two elements to each list
        /// property. Read-only list properties are filled in place; a null list is created first.
        /// </summary>
        void Fill(object value, int depth)
        {
            foreach (var p in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0) continue;
                // `byte[]` implements `IList`, so it is excluded here and set as one value through
                // `Make`.
                if (typeof(IList).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(byte[]))
                {
                    var list = (IList)p.GetValue(value);
                    if (list == null) { list = (IList)Activator.CreateInstance(p.PropertyType); p.SetValue(value, list); }
                    // The element type is taken from the list's first generic argument.
                    for (int i = 0; i < 2; ++i) list.Add(Make(p.PropertyType.GetGenericArguments()[0], depth));
                }
                else if (p.CanWrite)
                {
                    p.SetValue(value, Make(p.PropertyType, depth));
                }
            }
        }

        /// <summary>
        /// Leaves compare by value: null, strings, value types and byte arrays (byte arrays by
        /// content). Lists compare by count and element. Other objects must have the same type and
        /// recurse over public non-indexer properties. The path grows as `Type.prop[i].prop`, so a
        /// failure names the exact field.
        /// </summary>
        static void AssertSame(object expected, object actual, string path)
        {
            if (expected == null || actual == null || expected is string || expected.GetType().IsValueType || expected is byte[])
            {
                // `Equals` on arrays is reference equality, so byte arrays fall through to
                // `SequenceEqual`.
                Assert.True(Equals(expected, actual) || (expected is byte[] && ((byte[])expected).SequenceEqual((byte[])actual)), path + ": " + expected + " != " + actual);
                return;
            }
            Assert.Equal(expected.GetType(), actual.GetType());
            if (expected is IList)
            {
                var a = (IList)expected;
                var b = (IList)actual;
                Assert.True(a.Count == b.Count, path + ": count " + a.Count + " != " + b.Count);
                for (int i = 0; i < a.Count; ++i) AssertSame(a[i], b[i], path + "[" + i + "]");
                return;
            }
            foreach (var p in expected.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length == 0) AssertSame(p.GetValue(expected), p.GetValue(actual), path + "." + p.Name);
            }
        }

        static byte[] Encode(object proto)
        {
            var ms = new MemoryStream();
            NetHelper.Encode(proto, new CodeStream(ms));
            return ms.ToArray();
        }

        static object Decode(byte[] bytes)
        {
            var ms = new MemoryStream(bytes);
            object proto = NetHelper.Decode(new CodeStream(ms));
            // The whole buffer must be consumed, so a decoder that reads too little or too much
            // fails here.
            Assert.Equal(ms.Length, ms.Position);
            return proto;
        }

        // Every registered code, its fields filled, through Encode and Decode.
        [Fact]
        public void EveryRegisteredMessageRoundTrips()
        {
            int count = 0;
            // Scans the id range and skips ids with no registered type.
            for (int pId = 7; pId < 9000; ++pId)
            {
                Type type = m_protos.GetTypeUseID(pId);
                if (type == null) continue;
                ++count;
                object proto = Activator.CreateInstance(type);
                Fill(proto, 0);
                byte[] bytes = Encode(proto);
                // The output must be longer than the varint of the id alone, so a type whose body
                // writes nothing is caught.
                Assert.True(bytes.Length > CodeStream.SIZEOF(pId), type.Name + " wrote nothing");
                object back = Decode(bytes);
                AssertSame(proto, back, type.Name);
                // Re-encoding the decoded copy must give identical bytes, so no field is lost or
                // reordered.
                Assert.Equal(bytes, Encode(back));
            }
            Assert.True(count > 180, "registered " + count);
            // Checks that one rpc ask id resolves to its nested type.
            Assert.Equal(typeof(garderel.vellabex.rpc.G2ASrvRegAccount.Ask), m_protos.GetTypeUseID(garderel.vellabex.rpc.RegRpc.G2ASrvRegAccountAsk));
        }

        // Real messages in envelopes: an HttpProto batch, and a LockStep carrying the match reports.
        [Fact]
        public void EnvelopesCarryRealMessages()
        {
            var http = new HttpProto();
            http.headers.Add(new KeyValuePair<int, int>(HttpProto.HeaderVersion, 3));
            var load = new GMapPvpLoadNotify() { act = NotifyAction.Sy, gmapdefId = 1 };
            // A null name inside a nested player checks a null string at depth.
            load.players.Add(new GMapPvpLoadNotify.Pdp() { camp = 1, pdp = new ProtoDetailPlayer() { player = new ProtoPlayer() { Id = 9, name = null } } });
            var mail = new MailNotify() { act = NotifyAction.Up };
            mail.mails.Add(new MailNotify.Mail() { id = 4 });
            mail.mails[0].dps.Add(new ProtoDrop() { id = 3, countOrRandSeed = 50 });
            // The batch mixes a record with a list, a record with nested lists, and an empty
            // message.
            http.protos.AddRange(new object[] { load, mail, new ShopNotify() });
            var back = Assert.IsType<HttpProto>(Decode(Encode(http)));
            Assert.Equal(3, back.headers[0].Value);
            AssertSame(http.protos, back.protos, "protos");

            // Ids 101 to 111 are allocated through the registry; each must be one the locker marks
            // as locked.
            var reports = Enumerable.Range(101, 11).Select(pId => m_protos.Alloc(pId)).ToList();
            Assert.All(reports, it => Assert.True(ProtoLocker.IsLocked(it)));
            for (int i = 0; i < reports.Count; ++i) Fill(reports[i], 0);
            var step = new LockStep() { stepId = 40, randSeed = 7 };
            step.steps.Add(new LockStep.Step() { playerId = 9 });
            step.steps[0].protos.AddRange(reports);
            var ms = new MemoryStream();
            // The step is written with its own `Write` instead of `NetHelper.Encode`, yet `Decode`
            // reads it back as a `LockStep`.
            step.Write(new CodeStream(ms));
            var read = Assert.IsType<LockStep>(Decode(ms.ToArray()));
            Assert.Equal(40, read.stepId);
            AssertSame(reports, read.steps[0].protos, "reports");
        }

        // ProtoCacher hands back what was freed, reset where its structor resets; ProtoLocker
        // tells the lock-step reports from the rest.
        [Fact]
        public void CacherReusesAndLockerSorts()
        {
            var raxPlace = m_protos.Alloc(101);
            m_protos.Free(raxPlace);
            // Freeing and allocating id 101 hands back the same instance.
            Assert.Same(raxPlace, m_protos.Alloc(101));

            var step = m_protos.Alloc<LockStep>();
            step.stepId = 12;
            step.steps.Add(new LockStep.Step());
            m_protos.Free(step);
            var again = (LockStep)m_protos.Alloc(LockStep.PID);
            Assert.Same(step, again);
            // The cached instance comes back with its fields and list reset.
            Assert.Equal(0, again.stepId);
            Assert.Empty(again.steps);

            var load = m_protos.Alloc(m_protos.GetIDUseType(typeof(GMapPvpLoadNotify)));
            m_protos.Free(load);
            // This type is not reused after `Free`; a fresh instance is returned.
            Assert.NotSame(load, m_protos.Alloc(m_protos.GetIDUseType(typeof(GMapPvpLoadNotify))));

            // 111 is the last id of the report range allocated above.
            Assert.True(ProtoLocker.IsLockStep(111));
            Assert.False(ProtoLocker.IsLockStep(m_protos.GetIDUseType(typeof(GMapPvpLoadNotify))));
            Assert.False(ProtoLocker.IsLocked(new GMapPvpLoadNotify()));
        }

        /// <summary>
        /// Test handler that appends "type:arg" to a shared log when processed; the cast means it
        /// serves only `ShopNotify`.
        /// </summary>
        class Handled : IProto
        {
            public readonly List<string> log;
            public readonly object proto, arg;
            public Handled(List<string> log, object proto, object arg) { this.log = log; this.proto = proto; this.arg = arg; }
            public void Process() { log.Add(((ShopNotify)proto).GetType().Name + ":" + arg); }
        }

        // ProtoImpls gives the handler registered for a message's type and fails for others.
        [Fact]
        public void ProtoImplsDispatchesByType()
        {
            var log = new List<string>();
            var impls = ProtoImpls.manager;
            // The manager is static and shared, so it is cleared before the test and again in
            // `finally` to keep registrations from leaking into other tests.
            impls.Unregister();
            try
            {
                impls.Register(typeof(ShopNotify), (proto, arg) => new Handled(log, proto, arg));
                // The argument passed to `GetImpl` reaches the factory, so the log reads
                // "ShopNotify:7".
                impls.GetImpl(Decode(Encode(new ShopNotify())), 7L).Process();
                Assert.Equal(new[] { "ShopNotify:7" }, log);
                // Registering a second factory for the same type throws.
                Assert.Throws<ArgumentException>(() => impls.Register(typeof(ShopNotify), (proto, arg) => null));
                // A type with no registered factory throws instead of returning null.
                Assert.Throws<NullReferenceException>(() => impls.GetImpl(new MailNotify(), null));
            }
            finally
            {
                impls.Unregister();
            }
        }
    }
}
