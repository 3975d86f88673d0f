/*
 * Keeps a table's records in load order in RecordList. When a public field of the record type
 * carries PrimaryKey, it also indexes them by that field in RecordDict. Read and Write move a
 * table through a binary stream using a serializer the caller supplies, and CSVTable adds loading
 * from text rows through UserDefineFormatParser. Both loaders replace the list and rebuild the
 * dictionary, and every lookup sees whatever the last load left.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace config
{

    public class CSVTable<T, TKey, TValue> : ConfigTable<T, TKey, TValue>, Util.ICSVSerializer where TValue : class, new() where T : CSVTable<T, TKey, TValue>
    {

        public void Marsh(System.IO.TextWriter os)
        {
            UserDefineFormatParser.CsvMarsh(this.RecordList, os);
        }

        public void UnMarsh(string filetype, byte[] bytes, int headerline)
        {
            UnMarsh(CSVHelper.linesConverter(filetype, bytes), headerline);
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="lines">表头</param>
        /// <param name="headerline">第一行数据的行号: 2(第0行为元数据，第1行为表头)</param>
        public void UnMarsh(List<List<string>> lines, int headerline)
        {
            var fields = typeof(TValue).GetFields(BindingFlags.Public | BindingFlags.Instance);
            // With no public fields it returns before touching RecordList or RecordDict, so their
            // previous contents stay.
            if (fields.Length == 0)
            {
                return;
            }
            FieldInfo keyField = null;
            // If several fields carry PrimaryKey, the last one in GetFields order wins.
            for (var i = 0; i < fields.Length; i++)
            {
                var field = fields[i];
                var attrs = field.GetCustomAttributes(typeof(Util.PrimaryKeyAttribute), true);
                if (attrs.Length > 0)
                {
                    keyField = field;
                }
            }
            RecordList = UserDefineFormatParser.CsvUnmarsh<TValue>(lines, headerline);
            // Without a key field the dictionary stays empty, and Find(TKey) then returns null for
            // every key.
            RecordDict = new Dictionary<TKey, TValue>(RecordList.Count);
            for (var i = 0; i < RecordList.Count; i++)
            {
                var record = RecordList[i];
                if (keyField != null)
                {
                    // Add throws on a repeated key. The cast to TKey unboxes, so the key field's
                    // type must be exactly TKey; an int field with TKey long throws
                    // InvalidCastException.
                    RecordDict.Add((TKey)keyField.GetValue(record), record);
                }
            }
        }
    }

    [global::System.AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    [global::System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public sealed class DumpClassAttribute : System.Attribute { }

    [global::System.AttributeUsage(AttributeTargets.Field, Inherited = false)]
    [global::System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public sealed class DumpFieldAttribute : System.Attribute { }

    [global::System.AttributeUsage(AttributeTargets.Field, Inherited = false)]
    [global::System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public sealed class NonDumpFieldAttribute : System.Attribute { }
    public class ConfigTable<T, TKey, TValue> : CSingleton<T>, ITableBase where TValue : class, new()
        where T : ConfigTable<T, TKey, TValue>
    {
        public List<TValue> RecordList = new List<TValue>();
        public Dictionary<TKey, TValue> RecordDict = new Dictionary<TKey, TValue>();

        public int count
        {
            get { return RecordList.Count; }
        }

        /// <summary>
        /// First and Last throw ArgumentOutOfRangeException on an empty table.
        /// </summary>
        public TValue First()
        {
            return RecordList[0];
        }

        public TValue Last()
        {
            return RecordList[RecordList.Count - 1];
        }

        public TValue Find(TKey key)
        {
            TValue t = null;
            RecordDict.TryGetValue(key, out t);
            return t;
        }

        /// <summary>
        /// Scans in load order and returns the first match or null; FindAll keeps the same order.
        /// </summary>
        public TValue Find(Predicate<TValue> match)
        {
            for (var i = 0; i < RecordList.Count; i++)
            {
                var t = RecordList[i];
                if (match(t))
                {
                    return t;
                }
            }
            return null;
        }

        public List<TValue> FindAll(Predicate<TValue> match)
        {
            var ret = new List<TValue>();
            for (var i = 0; i < RecordList.Count; i++)
            {
                var t = RecordList[i];
                if (match(t))
                {
                    ret.Add(t);
                }
            }
            return ret;
        }

        /// <summary>
        /// Unlike UnMarsh, this replaces the list and dictionary before checking the record type,
        /// so a type with no public fields still gets its records but an empty dictionary.
        /// </summary>
        public void Read(Util.IStream os, Util.ICfgSerializer ser)
        {
            int count = os.ReadInt32();
            RecordList = new List<TValue>(count);
            RecordDict = new Dictionary<TKey, TValue>(count);
            for (var i = 0; i < count; ++i)
            {
                RecordList.Add((TValue)ser.Read(typeof(TValue), os));
            }
            var fields = typeof(TValue).GetFields(BindingFlags.Public | BindingFlags.Instance);

            if (0 == fields.Length)
            {
                return;
            }
            FieldInfo keyField = null;
            for (var i = 0; i < fields.Length; i++)
            {
                var field = fields[i];
                var attrs = field.GetCustomAttributes(typeof(Util.PrimaryKeyAttribute), true);

                if (attrs.Length > 0)
                {
                    keyField = field;
                }
            }
            if (keyField != null)
            {
                for (var i = 0; i < RecordList.Count; i++)
                {
                    var record = RecordList[i];
                    var key = keyField.GetValue(record);
                    RecordDict.Add((TKey)key, record);
                }
            }
        }

        /// <summary>
        /// Writes the count, then each record through ser, which is the layout Read expects.
        /// </summary>
        public void Write(Util.IStream os, Util.ICfgSerializer ser)
        {
            os.WriteInt32(RecordList.Count);
            for (var i = 0; i < RecordList.Count; ++i)
            {
                ser.Write(RecordList[i], os);
            }
        }

        public virtual void Process()
        {
        }
    }

}
