/*
 * Script classes that the tests load from ScriptSample.dll and reach by name. Counter has fields
 * of several widths, a named string and a logger, and methods that change or use them. The other
 * classes implement host interfaces, or in HalfJournal only part of one, and most keep a public
 * record of their calls for the tests to read back. Brain hands out a new Looper for most names.
 */
using System.Collections.Generic;

namespace Scripts
{
    public class Counter
    {
        public int count;
        public long total;
        public byte level;
        public uint flags;
        public string name = "counter";
        /// <summary>
        /// logger stays null until set from outside, so Log fails on a fresh instance.
        /// </summary>
        public Util.ILogger logger;

        public int Add(int value)
        {
            // Add returns the running count, not its argument: from 0, Add(5) and then Add(7)
            // return 12.
            count += value;
            total += value;
            return count;
        }

        public string Hello(string who, int times)
        {
            // For ("x", 2) this gives "hello x hello x"; a times of 0 gives an empty string.
            return string.Join(" ", System.Linq.Enumerable.Repeat("hello " + who, times));
        }

        public void Log(string msg)
        {
            logger.Info(msg, null);
        }
    }
}

namespace Scripts
{
    /// <summary>
    /// Script implementations of host interfaces, handed to the host through their bridges. Each
    /// records what it was asked, so a test sees the call arrive.
    /// </summary>
    public class Journal : Util.ILogger
    {
        public readonly List<string> lines = new List<string>();
        public void Debug(string msg, System.Exception e) { lines.Add("D:" + msg); }
        public void Info(string msg, System.Exception e) { lines.Add("I:" + msg); }
        public void Warn(string msg, System.Exception e) { lines.Add("W:" + msg); }
        /// <summary>
        /// Explicit, so it can be called only through ILogger, not as a public member of Journal.
        /// </summary>
        void Util.ILogger.Error(string msg, System.Exception e) { lines.Add("E:" + msg); }
        public void Fatal(string msg, System.Exception e) { lines.Add("F:" + msg); }
    }

    /// <summary>
    /// Has only some of ILogger's methods and does not declare the interface.
    /// </summary>
    public class HalfJournal
    {
        public readonly List<string> lines = new List<string>();
        public void Info(string msg, System.Exception e) { lines.Add("I:" + msg); }
    }

    public class Handler : Net.IProto
    {
        public int processed;
        void Net.IProto.Process() { ++processed; }
    }

    public class Factory : Net.IProtoFactory
    {
        public readonly List<object> freed = new List<object>();
        public object Alloc(int pId) { return "proto " + pId; }
        public void Free(object proto) { freed.Add(proto); }
        /// <summary>
        /// Encode writes the text of ToString, so Decode returns a string: 7 comes back as "7".
        /// </summary>
        public object Decode(Util.IStream ms) { return ms.ReadString(); }
        public void Encode(object proto, Util.IStream ms) { ms.WriteString(proto.ToString()); }
    }

    public class Rows : Util.ICfgSerializer
    {
        public object Read(System.Type type, Util.IStream os) { return System.Convert.ChangeType(os.ReadInt32(), type); }
        /// <summary>
        /// Convert.ToInt32 throws on values outside the int range.
        /// </summary>
        public void Write(object value, Util.IStream os) { os.WriteInt32(System.Convert.ToInt32(value)); }
        /// <summary>
        /// The type is ignored; the result is the length of the JSON text.
        /// </summary>
        public object JsonRead(System.Type type, string json) { return json.Length; }
        public string JsonWrite(object value) { return "[" + value + "]"; }
    }

    public class Brain : garderel.AIScriptManager.Impl
    {
        public readonly List<string> asked = new List<string>();

        public garderel.IAIInterface CreateObjAI(garderel.FEDriveAIObj obj, string name)
        {
            asked.Add("obj " + name);
            // Only "none" gives null; any other name gives a new Looper.
            return name == "none" ? null : new Looper();
        }

        public void CreateRobotAI(garderel.FEPlayerPlace player, garderel.IRobotImpl impl, int diff)
        {
            asked.Add("robot " + diff);
        }
    }

    public class Looper : garderel.IAIInterface
    {
        public int steps;
        public void Start() { }
        public void Stop() { }
        /// <summary>
        /// steps sums the milliseconds of every update.
        /// </summary>
        public void OnLockStepUpdate(int deltaMs) { steps += deltaMs; }
    }
}
