/*
 * Exercises the script runtime from the host side: each test works with the environment that the
 * constructor loads in interpreted mode from ScriptSample.dll, and with the Scripts.Counter handle
 * looked up once from it. The first test makes script objects and calls them by name, and checks
 * what missing methods log. The second reads and writes script fields through SysField and checks
 * StackObject conversions and comparisons. The third registers the cross bridges and hands script
 * objects to host fields of interface type. xUnit builds a new VmTests for each test, so Boot.Init
 * and the load run before every one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VM;
using Xunit;

namespace Garderel.Tests
{
    public class VmTests
    {
        /// <summary>
        /// m_env makes SysFields and gives the environment's type for a host Type, as in
        /// m_env.GetType(typeof(int)).
        /// </summary>
        readonly Env m_env;
        /// <summary>
        /// The Counter type handle is kept as object and cast to IType where a typed handle is
        /// needed.
        /// </summary>
        readonly object m_counter;

        public VmTests()
        {
            Boot.Init();
            // The assembly is read from the test output directory, so ScriptSample.dll must sit
            // beside the test binaries.
            m_env = CuaEntry.Load(CuaEntry.AssemblyType.Interpret, File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "ScriptSample.dll")));
            m_counter = CuaEntry.GetType("Scripts.Counter");
        }

        // A script object made by type name and called by method name, as the UI scripts are.
        [Fact]
        public void ScriptObjectsAreMadeAndCalledByName()
        {
            // A second lookup by name gives the same handle, and an unknown name gives null rather
            // than throwing.
            Assert.Same(m_counter, CuaEntry.GetType("Scripts.Counter"));
            Assert.Null(CuaEntry.GetType("Scripts.Nothing"));
            // Counter has no base class, so the instance's system base type is object.
            var inst = (CuaInstance)CuaEntry.CtorInvoke(m_counter);
            Assert.Same(m_counter, inst.type);
            Assert.Equal(typeof(object), inst.sysBaseType);

            // Both calls share the instance's count: 0 + 5 gives 5, then 5 + 7 gives 12.
            Assert.Equal(5, CuaEntry.CarefullyCall(m_counter, "Add", inst, new object[] { 5 }));
            Assert.Equal(12, CuaEntry.CarefullyCall(m_counter, "Add", inst, new object[] { 7 }));
            // GetMethod matches the parameter types exactly, so (string, int) finds Hello and
            // (int) alone finds nothing.
            var hello = CuaEntry.GetMethod(m_counter, "Hello", new[] { typeof(string), typeof(int) });
            Assert.Equal("hello 世界 hello 世界", CuaEntry.Invoke(hello, inst, new object[] { "世界", 2 }));
            Assert.Null(CuaEntry.GetMethod(m_counter, "Hello", new[] { typeof(int) }));

            // With count at 12, Add(1) through m_env.Call returns 13; a long argument type matches
            // no Add, so the lookup below gives null.
            var add = CuaEntry.CuaMethod((IType)m_counter, "Add", new MethodTypes() { args = new[] { m_env.GetType(typeof(int)) }, gargs = Helper.NullTypes });
            Assert.Equal(13, m_env.Call(add, inst, 1));
            Assert.Null(CuaEntry.CuaMethod((IType)m_counter, "Add", new MethodTypes() { args = new[] { m_env.GetType(typeof(long)) } }));

            var before = Util.Logger.Instance;
            var rec = new Recorder();
            // Building a Util.Logger with the Recorder sends log lines to it for the try block.
            new Util.Logger(rec);
            try
            {
                // A missing method gives null and one warning line, the level letter W followed by
                // the text; a null method given to m_env.Call also gives null and logs nothing,
                // since exactly one line is expected.
                Assert.Null(CuaEntry.CarefullyCall(m_counter, "Missing", inst, null));
                Assert.Null(m_env.Call(null, inst, null));
                Assert.Equal(new[] { "Wno script method Scripts.Counter.Missing" }, rec.lines);
            }
            finally
            {
                // The logger installed here has no sink and only the Warn, Error and Fatal levels,
                // so the Recorder gets no more lines.
                new Util.Logger(null, Util.LogLevel.Warn | Util.LogLevel.Error | Util.LogLevel.Fatal);
            }
            // Log dereferences the logger field, still null on this instance, and the exception
            // reaches the caller: CarefullyCall does not catch failures inside a script method.
            Assert.Throws<NullReferenceException>(() => CuaEntry.CarefullyCall(m_counter, "Log", inst, new object[] { "x" }));
        }

        // Script fields read and written through SysField, values passing as StackObjects.
        [Fact]
        public void ScriptFieldsThroughSysFieldAndStackObject()
        {
            var inst = (CuaInstance)CuaEntry.CtorInvoke(m_counter);
            // SysField wraps a FieldInfo of the script's system type and accepts either the
            // CuaInstance or its sysObj as the target.
            Type type = ((IType)m_counter).type;
            var count = new SysField(m_env, type.GetField("count"));
            count.SetValue(inst, 41);
            Assert.Equal(41, count.GetValue(inst));
            StackObject slot = count.__GetValue(inst);
            Assert.Equal(ValueTypes.Int, slot.VT);
            // The 41 written through SysField is the value the script adds to: 41 + 1 gives 42.
            Assert.Equal(42, CuaEntry.CarefullyCall(m_counter, "Add", inst, new object[] { 1 }));

            var level = new SysField(m_env, type.GetField("level"));
            StackObject seven = default(StackObject);
            seven.SetIV(7);
            // An int slot holding 7, written into the byte field, reads back as (byte)7.
            level.__SetValue(inst, seven);
            Assert.Equal((byte)7, level.GetValue(inst));
            var flags = new SysField(m_env, type.GetField("flags"));
            // A uint above int.MaxValue round-trips through the field unchanged.
            flags.SetValue(inst, 0xF0000000u);
            Assert.Equal(0xF0000000u, flags.GetValue(inst));
            var total = new SysField(m_env, type.GetField("total"));
            Assert.Equal(ValueTypes.Long, total.__GetValue(inst).VT);
            var name = new SysField(m_env, type.GetField("name"));
            Assert.Equal("counter", name.GetValue(inst));
            name.SetValue(inst, "renamed");
            Assert.Equal("renamed", name.GetValue(inst.sysObj));
            // fieldType is the environment's type for string, and declareType is the Counter
            // handle itself.
            Assert.Same(m_env.GetType(typeof(string)), name.fieldType);
            Assert.Same(m_counter, name.declareType);

            var logger = new SysField(m_env, type.GetField("logger"));
            var rec = new Recorder();
            logger.SetValue(inst, rec);
            CuaEntry.CarefullyCall(m_counter, "Log", inst, new object[] { "from script" });
            Assert.Equal(new[] { "Ifrom script" }, rec.lines);

            StackObject a = default(StackObject), b = default(StackObject);
            a.SetValue(uint.MaxValue);
            Assert.Equal(uint.MaxValue, a.GetValue());
            b.SetValue(-1L);
            // uint.MaxValue compares unequal to a long -1 but equal to the int -1 set by SetIV.
            Assert.False(a == b);
            b.SetIV(-1);
            Assert.True(a == b);
            // Bgt_Un compares without sign, so 0xFFFFFFFF is greater than 7, while < compares with
            // sign, where it counts as -1.
            Assert.True(StackObject.Bgt_Un(a, seven) && a < seven);
            // brtrue on a long reads the long; an unordered comparison with NaN is true.
            StackObject big = default(StackObject), nan = default(StackObject);
            // 1L << 32 has all of its low 32 bits at zero, so a check of only the int part would
            // be false.
            big.SetLV(1L << 32);
            Assert.True(big._CheckBRTrue());
            big.SetDV(1);
            nan.SetDV(double.NaN);
            Assert.True(StackObject.Blt_Un(big, nan));
            a.SetValue(DayOfWeek.Friday);
            // An enum value reads back as its number, Friday giving 5.
            Assert.Equal(5, a.GetValue());
            var point = new FEVector2D(1, 2);
            a.SetValue(point);
            // A struct is boxed anew: the boxed object from the original and the one from a Clone
            // differ, while the plain value still equals the point.
            Assert.NotSame(a.GetValue(true), a.Clone().GetValue(true));
            Assert.Equal(point, a.GetValue());
        }

        /// <summary>
        /// Host fields have host interface types, so script objects written into them arrive as
        /// bridge objects.
        /// </summary>
        class Host
        {
            public Util.ILogger logger;
            public Net.IProto handler;
            public Net.IProtoFactory factory;
            public Util.ICfgSerializer rows;
            public garderel.AIScriptManager.Impl brain;
        }

        object Script(string name) { return CuaEntry.CtorInvoke(CuaEntry.GetType("Scripts." + name)); }

        object Field(object inst, string name)
        {
            return new SysField(m_env, ((CuaInstance)inst).type.type.GetField(name)).GetValue(inst);
        }

        // After CrossBridgeImpl.Reg, script objects set into host fields of host interface
        // types reach the host as those interfaces through their bridges, and answer.
        [Fact]
        public void ScriptsReachHostCodeThroughBridges()
        {
            garderel.CrossBridgeImpl.Reg();
            var host = new Host();
            // set writes through SysField with the Host object as target, converting each script
            // object to the field's interface.
            Action<string, object> set = (field, inst) => new SysField(m_env, typeof(Host).GetField(field)).SetValue(host, inst);
            object journal = Script("Journal"), handler = Script("Handler"), factory = Script("Factory"), rows = Script("Rows"), brain = Script("Brain"), half = Script("HalfJournal");
            set("logger", journal);
            set("handler", handler);
            set("factory", factory);
            set("rows", rows);
            set("brain", brain);
            // The host holds bridges named "_", the interface name and "Impl"; for the nested
            // AIScriptManager.Impl this gives _ImplImpl.
            Assert.Equal("_ILoggerImpl", host.logger.GetType().Name);
            Assert.Equal("_ImplImpl", host.brain.GetType().Name);

            host.logger.Info("hello", null);
            // Journal implements Error explicitly, and the bridge still reaches it.
            host.logger.Error("through the explicit member", null);
            Assert.Equal(new[] { "I:hello", "E:through the explicit member" }, (List<string>)Field(journal, "lines"));

            host.handler.Process();
            host.handler.Process();
            Assert.Equal(2, Field(handler, "processed"));

            // One stream, rewound between the calls, carries 7 out as text and back as "7".
            var ms = new MemoryStream();
            host.factory.Encode(7, new Util.CodeStream(ms));
            ms.Position = 0;
            Assert.Equal("7", host.factory.Decode(new Util.CodeStream(ms)));
            Assert.Equal("proto 5", host.factory.Alloc(5));
            // Reg with an interface, a method name and a function wraps that method's result: the
            // script's "proto 6" comes back as "<proto 6>".
            garderel.CrossBridgeImpl.Reg(typeof(Net.IProtoFactory), "Alloc", it => "<" + it + ">");
            Assert.Equal("<proto 6>", host.factory.Alloc(6));
            host.factory.Free("x");
            Assert.Equal(new object[] { "x" }, (List<object>)Field(factory, "freed"));

            Assert.Equal("[3]", host.rows.JsonWrite(3));
            ms = new MemoryStream();
            host.rows.Write(41, new Util.RawStream(ms));
            ms.Position = 0;
            // Write stores 41 as an Int32, and Read converts it to the long asked for.
            Assert.Equal(41L, host.rows.Read(typeof(long), new Util.RawStream(ms)));

            Assert.Equal("Looper", host.brain.CreateObjAI(null, "soldier").GetType().Name);
            Assert.Null(host.brain.CreateObjAI(null, "none"));
            host.brain.CreateRobotAI(null, null, 2);
            // Every call is recorded in order, including the one that returned null.
            Assert.Equal(new[] { "obj soldier", "obj none", "robot 2" }, (List<string>)Field(brain, "asked"));

            // A member the script lacks does nothing and gives nothing, as the bridges' null methods do.
            set("logger", half);
            // HalfJournal declares no interface, yet the ILogger field still accepts it.
            host.logger.Info("kept", null);
            host.logger.Warn("lost", null);
            Assert.Equal(new[] { "I:kept" }, (List<string>)Field(half, "lines"));
        }
    }
}
