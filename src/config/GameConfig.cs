/*
 * Builds typed records from rows of text cells by reflection. TabLines turns bytes into rows, and
 * CsvUnmarsh skips header and blank rows. DeserializeO walks a type's public fields in GetFields
 * order, and each field consumes cells through one shared column cursor. ConvertToType parses a
 * single cell; array and list cells are split on '|', ';' or '&' according to GetLayer's nesting
 * depth, and class cells are split on ','. In a type with an ExcelX2 list, a row whose first cell
 * for that type is empty adds elements to the previous record's list instead of starting a new
 * record.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 自定义的文本数据解析规则
/// </summary>
namespace config
{
    /// <summary>
    /// linesConverter turns a file's bytes into rows of cells for CSVTable.UnMarsh(string, byte[],
    /// int); it reads tab-separated UTF-8 text unless the host assigns another.
    /// </summary>
    public class CSVHelper
    {
        public static Func<string, byte[], List<List<string>>> linesConverter = TabLines;

        /// <summary>
        /// One row per line and one cell per tab; short rows are kept short.
        /// </summary>
        public static List<List<string>> TabLines(string filetype, byte[] bytes)
        {
            // filetype is not used here. ReadLine accepts \n, \r\n or \r endings, and a row with
            // fewer cells than the record needs makes DeserializeO throw when it indexes past the
            // end.
            var text = new System.IO.StreamReader(new System.IO.MemoryStream(bytes), System.Text.Encoding.UTF8);
            var lines = new List<List<string>>();
            string line;
            while ((line = text.ReadLine()) != null)
            {
                lines.Add(new List<string>(line.Split(UserDefineFormatParser.FieldSplit)));
            }
            return lines;
        }
    }

    public class UserDefineFormatParser
    {
        #region serialize config table

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="destType">类名</param>
        /// <param name="lines">lines index: length = max_key_len * column</param>
        /// <returns></returns>
        public static object DeserializeO(Type destType, IList<string> lines)
        {
            // Passes no previous object and starts the cursor at cell 0, so this always builds a
            // new instance.
            int column = 0;
            return DeserializeO(destType, lines, null, ref column);
        }

        /// <summary>
        /// Starts the cursor at cell 0 but passes lastValue on, so this row can continue that
        /// object.
        /// </summary>
        internal static object DeserializeO(Type destType, IList<string> lines, object lastValue)
        {
            int column = 0;
            return DeserializeO(destType, lines, lastValue, ref column);
        }

        internal static object DeserializeO(Type destType, IList<string> lines, object lastValue, ref int column)
        {
            var fields = destType.GetFields(BindingFlags.Public | BindingFlags.Instance);
            FieldInfo retListField = null;
            // Scans from the end and stops at the first non-Ignore ExcelX2 field, so the last such
            // field in declaration order is the only list that continuation rows extend.
            for (var i = fields.Length - 1; i >= 0; i--)
            {
                var field = fields[i];

                if (field.IsDefined(typeof(Util.IgnoreAttribute), true))
                {
                    continue;
                }
                if (field.IsDefined(typeof(Util.ExcelX2Attribute), true))
                {
                    retListField = field;
                    break;
                }
            }
            object value = lastValue;
            // A new object is made unless all three hold: a previous object exists, the cell at
            // the cursor is empty, and the type has an ExcelX2 field. For WordClass, the row 3,
            // Animals, cat, c1 creates class 3, and a following row of empty, empty, dog, d1
            // reuses it.
            if (lastValue == null || 
                !string.IsNullOrEmpty(lines[column]) || 
                retListField == null)
            {
                value = Activator.CreateInstance(destType);
            }
            
            // When value is lastValue, each field's cells are still consumed to keep the cursor
            // aligned, but only the list field changes.
            for (var i = 0; i < fields.Length; i++)
            {
                var field = fields[i];
                if (field.IsDefined(typeof(Util.IgnoreAttribute), true))
                {
                    continue;
                }
                if (field == retListField)
                {
                    // The list is created on first use, and its last element goes to the recursive
                    // call so nested ExcelX2 lists can continue too. In the dog row, WordKnow has
                    // no ExcelX2 field, so a new element is built from dog and d1 and appended,
                    // and the cursor ends at 4.
                    var list = (IList)field.GetValue(value);
                    if (list == null)
                    {
                        list = (IList)Activator.CreateInstance(field.FieldType);
                        field.SetValue(value, list);
                    }
                    var last = list.Count > 0 ? list[list.Count - 1] : null;
                    var fieldElementType = field.FieldType.GetGenericArguments()[0];
                    var element = DeserializeO(fieldElementType, lines, last, ref column);
                    if (element != last)
                    {
                        list.Add(element);
                    }
                    continue;
                }
                // A Column field is a nested type spread over several cells of this row; passing
                // null as lastValue means it is always built fresh.
                if (field.IsDefined(typeof(Util.ColumnAttribute), true))
                {
                    var element = DeserializeO(field.FieldType, lines, null, ref column);
                    if(lastValue != value)
                        field.SetValue(value, element);
                }
                else
                {
                    object element = ConvertToType(field.FieldType, lines, ref column);
                    if (lastValue != value)
                        field.SetValue(value, element);
                }
            }
            return value;
        }

        public const char FieldSplit = '\t';

        /// <summary>
        /// Each branch reads exactly one cell and advances the cursor by one. An empty cell gives
        /// the type's default: 0, '\0', false, FEFixed.Zero, a default DIMI, enum value 0, an empty
        /// array or list, or a default-constructed object; an empty string stays empty.
        /// </summary>
        public static object ConvertToType(Type type, IList<string> lines, ref int column)
        {
            if (type == typeof(string))
            {
                var value = lines[column++];
                return value;
            }
            else if (type == typeof(char))
            {
                var value = lines[column++];
                if (string.IsNullOrEmpty(value)) return (char)0;
                return char.Parse(value);
            }
            else if (type == typeof(short))
            {
                var value = lines[column++];
                if (string.IsNullOrEmpty(value)) return (short)0;
                return short.Parse(value);
            }
            else if (type == typeof(int))
            {
                var value = lines[column++];
                if (string.IsNullOrEmpty(value)) return (int)0;
                return int.Parse(value);
            }
            else if (type == typeof(float))
            {
                var value = lines[column++];
                if (string.IsNullOrEmpty(value)) return (float)0;
                return float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (type == typeof(double))
            {
                var value = lines[column++];
                if (string.IsNullOrEmpty(value)) return (double)0;
                return double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (type == typeof(bool))
            {
                var value = lines[column++];
                if (string.IsNullOrEmpty(value)) return false;
                // Only the integer 1 gives true: 0 and 2 give false, and text such as true throws.
                return int.Parse(value) == 1;
            }
            else if (type == typeof(FEFixed))
            {
                var value = lines[column++];
                if (string.IsNullOrEmpty(value)) return FEFixed.Zero;
                // The cell is read as a raw long for FEFixed.InnerNew, so a cell such as 1.5
                // throws FormatException.
                return FEFixed.InnerNew(long.Parse(value));
            }
            else if (type == typeof(FEFixed.DIMI))
            {
                var value = lines[column++];
                if (string.IsNullOrEmpty(value)) return new FEFixed.DIMI();
                return new FEFixed.DIMI { v = long.Parse(value) };
            }
            else if (type.IsEnum)
            {
                var value = lines[column++];
                if (string.IsNullOrEmpty(value))
                {
                    return Enum.ToObject(type, 0);
                }
                // Enum.Parse accepts a member name or its number; an unknown name throws.
                return Enum.Parse(type, value);
            }
            else if (type.IsArray || type == typeof(Array))
            {
                var value = lines[column++];
                return ConvertToArray(type, value);
            }
            else if (type.IsClass || type.IsValueType)
            {
                // A generic type goes to ConvertToList when Util.Helper.HasImplementedRawGeneric
                // matches IList<>; any other class or struct is read as one comma-separated
                // object.
                if (type.IsGenericType)
                {
                    var td = type.GetGenericTypeDefinition();
                    if (Util.Helper.HasImplementedRawGeneric(td, typeof(IList<>)))
                    {
                        var value = lines[column++];
                        return ConvertToList(type, value);
                    }
                    else if (type.IsClass || type.IsValueType)
                    {
                        var value = lines[column++];
                        return ConvertToClass(type, value);
                    }
                    else
                    {
                        throw new Exception("Not support type!");
                    }
                }
                else
                {
                    var value = lines[column++];
                    return ConvertToClass(type, value);
                }
            }
            else
            {
                throw new Exception("Not support type!");
            }
        }

        /// <summary>
        /// Separators by nesting depth: depth 1 uses '|', depth 2 uses ';' and depth 3 uses
        /// '&amp;'. Depth 4 would index past the end and throw.
        /// </summary>
        private static char[] ListSplits = new char[] {'|', ';', '&'};

        /// <summary>
        /// Returns how deep list nesting goes: int gives 0, int[] gives 1 and List&lt;int[]&gt;
        /// gives 2. For a class it takes the deepest of its non-Ignore, non-ExcelX2 fields, so
        /// class Foo { int a; int[] b; } gives 1 and Foo[] gives 2. A string gives 0 because it has
        /// no public instance fields.
        /// </summary>
        private static int GetLayer(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || 
                type == typeof(FEFixed) || type == typeof(FEFixed.DIMI))
            {
                return 0;
            }
            else if (type.IsArray || type == typeof(Array))
            {
                return 1 + GetLayer(type.GetElementType());
            }
            else if (type.IsClass
                || type.IsValueType)
            {
                if (type.IsGenericType)
                {
                    var td = type.GetGenericTypeDefinition();
                    if (Util.Helper.HasImplementedRawGeneric(td, typeof(IList<>)))
                    {
                        return 1 + GetLayer(type.GetGenericArguments()[0]);
                    }
                }

                int clayer = 0;
                var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
                for (int i = fields.Length - 1; i >= 0; i--)
                {
                    var field = fields[i];

                    if (field.IsDefined(typeof(Util.IgnoreAttribute), true))
                    {
                        continue;
                    }
                    if (field.IsDefined(typeof(Util.ExcelX2Attribute), true))
                    {
                        continue;
                    }

                    int layer = GetLayer(field.FieldType);
                    if (layer > clayer)
                    {
                        clayer = layer;
                    }
                }
                return clayer;
            }
            return 0;
        }

        public static object ConvertToArray(Type type, string elementStr)
        {
            var elementtype = type.GetElementType();
            if (string.IsNullOrEmpty(elementStr))
            {
                return Array.CreateInstance(elementtype, 0);
            }
            else
            {
                int layer = GetLayer(type);
                // The outer level uses the separator for the full depth: with int[][], the cell
                // 1|2;3 splits on ';' first, then each piece on '|', giving [[1,2],[3]].
                var elements = elementStr.Split(ListSplits[layer - 1]);
                var array = Array.CreateInstance(elementtype, elements.Length);
                for (var i = 0; i < elements.Length; i++)
                {
                    // Setting the cursor to i makes element i read piece i, so a trailing
                    // separator, as in 1|2|, adds a default element.
                    int column = i;
                    array.SetValue(ConvertToType(elementtype, elements, ref column), i);
                }
                return array;
            }
        }

        /// <summary>
        /// type needs a parameterless constructor; an empty cell returns the new empty list.
        /// </summary>
        public static object ConvertToList(Type type, string elementStr)
        {
            var list = (IList)Activator.CreateInstance(type);
            if (string.IsNullOrEmpty(elementStr))
            {
                return list;
            }
            else
            {
                int layer = GetLayer(type);
                var elementType = type.GetGenericArguments()[0];
                var elements = elementStr.Split(ListSplits[layer - 1]);
                for (var i = 0; i < elements.Length; i++)
                {
                    int column = i;
                    list.Add(ConvertToType(elementType, elements, ref column));
                }
                return list;
            }
        }

        /// <summary>
        /// Splits pairs on ';' and each key from its value on '|', so 1|a;2|b gives {1: a, 2: b}.
        /// Each piece needs both parts or reading the value cell throws, and a repeated key throws
        /// from Add.
        /// </summary>
        public static object ConvertToDict(Type type, string elementStr)
        {
            var pairs = elementStr.Split(new char[] { ';' });
            var dict = (IDictionary)Activator.CreateInstance(type);
            var args = type.GetGenericArguments();
            for (var i = 0; i < pairs.Length; i++)
            {
                var kvs = pairs[i].Split(new char[] { '|' });
                int column = 0;
                int column2 = 1;
                var tkey = ConvertToType(args[0], kvs, ref column);
                var tvalue = ConvertToType(args[1], kvs, ref column2);
                dict.Add(tkey, tvalue);
            }
            return dict;
        }

        /// <summary>
        /// The comma-split pieces are read as one row, so class Foo { int a; int[] b; } reads 4,1|2
        /// as a = 4 and b = [1, 2].
        /// </summary>
        private static object ConvertToClass(Type type, string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return Activator.CreateInstance(type);
            }
            else
            {
                return DeserializeO(type, line.Split(new char[] { ',' }), null);
            }
        }
        #endregion

        #region test unmarsh marsh

        #region for csv file format
        /// <summary>
        /// GetFields() here also returns public static fields. Cells are each field's ToString,
        /// joined by tabs; an empty list writes nothing, and a null field throws. Only one header
        /// row is written, so reading the output back needs headers = 1.
        /// </summary>
        public static void CsvMarsh<TValue>(List<TValue> RecordArray, System.IO.TextWriter os)
        {
            var readingHeader = 0;
            for (var recordLine = 0; recordLine < RecordArray.Count; ++recordLine)
            {
                TValue record = RecordArray[recordLine];
                // Both blocks run for the first record: the header goes out once, then each
                // record, the first included, gets a data row.
                if (readingHeader == 0)
                {
                    var t = typeof(TValue);
                    var fields = t.GetFields();
                    var beginningTab = 0;
                    var sb = new System.Text.StringBuilder();
                    for (var fieldIndex = 0; fieldIndex < fields.Length; ++fieldIndex)
                    {
                        if (beginningTab != 0) sb.Append(FieldSplit);
                        sb.Append(fields[fieldIndex].Name);
                        ++beginningTab;
                    }
                    os.WriteLine(sb.ToString());
                    ++readingHeader;
                }
                if (readingHeader != 0)
                {
                    var t = typeof(TValue);
                    var fields = t.GetFields();
                    var beginningTab = 0;
                    var sb = new System.Text.StringBuilder();
                    for(var fieldIndex = 0; fieldIndex < fields.Length; ++fieldIndex)
                    {
                        if (beginningTab != 0) sb.Append(FieldSplit);
                        sb.Append(fields[fieldIndex].GetValue(record).ToString());
                        ++beginningTab;
                    }
                    os.WriteLine(sb.ToString());
                }
            }
        }

        /// <summary>
        /// Counts the cells a record spans, for the blank-row test. A plain field counts 1, a
        /// Column field counts its type's cells, and a generic field counts its first type
        /// argument's fields, so WordClass counts 1 + 1 + 2 = 4.
        /// </summary>
        internal static int ValidColumn(Type destType)
        {
            int column = 0;
            var fields = destType.GetFields(BindingFlags.Public | BindingFlags.Instance);
            for (var i = fields.Length - 1; i >= 0; i--)
            {
                var field = fields[i];
                if (field.IsDefined(typeof(Util.IgnoreAttribute), true))
                {
                    continue;
                }
                if (field.IsDefined(typeof(Util.ColumnAttribute), true))
                {
                    column += ValidColumn(field.FieldType);
                }
                else if (field.FieldType.IsGenericType)
                {
                    var defs = field.FieldType.GetGenericArguments();
                    column += ValidColumn(defs[0]);
                }
                else
                {
                    column += 1;
                }
            }
            return column;
        }

        public static List<TValue> CsvUnmarsh<TValue>(List<List<string>> lines, int headers) where TValue : class
        {
            var ret = new List<TValue>();
            var maxValidColumn = ValidColumn(typeof(TValue));
            // 第0行为元数据，第1行为表头
            for (var i = headers; i < lines.Count; i++)
            {
                var line = lines[i];
                var hasData = false;
                // Only the first maxValidColumn cells decide whether a row is blank, so text in
                // extra columns to the right does not keep a row.
                for (int j = 0; j < line.Count && j < maxValidColumn; j++)
                {
                    if (!string.IsNullOrEmpty(line[j]))
                    {
                        hasData = true;
                        break;
                    }
                }
                if (!hasData)
                {
                    continue;
                }
                // The previous record is offered for continuation; when DeserializeO hands it
                // back, the row only extended its list and nothing new is added.
                TValue last = ret.Count > 0 ? ret[ret.Count - 1] : null;
                var t = (TValue)DeserializeO(typeof(TValue), line, last);
                if (t != last)
                {
                    ret.Add(t);
                }
            }
            return ret;
        }

        #endregion
        #endregion
    }
}
