using System;
using System.Collections;
using System.Reflection;

namespace Util {
	/// <summary>
	/// Binary form of config rows, by reflection over the public fields the text loader fills (not
	/// [Ignore]), in declaration order. Arrays and lists carry a count, and classes, arrays and lists
	/// carry a presence flag first, so null comes back null.
	/// </summary>
	public class CfgSerializer : ICfgSerializer {
		public object Read(Type type, IStream os) {
			if (type == typeof(string)) return os.ReadString();
			if (type == typeof(int)) return os.ReadInt32();
			if (type == typeof(long)) return os.ReadInt64();
			if (type == typeof(short)) return (short)os.ReadInt32();
			if (type == typeof(char)) return (char)os.ReadInt32();
			if (type == typeof(bool)) return os.ReadBoolean();
			if (type == typeof(float)) return BitConverter.Int32BitsToSingle(os.ReadInt32());
			if (type == typeof(double)) return BitConverter.Int64BitsToDouble(os.ReadInt64());
			if (type == typeof(FEFixed)) return os.ReadFixed();
			if (type == typeof(FEFixed.DIMI)) return new FEFixed.DIMI { v = os.ReadInt64() };
			if (type.IsEnum) return Enum.ToObject(type, os.ReadInt64());
			if (!type.IsValueType && !os.ReadBoolean()) return null;
			if (type.IsArray) {
				var array = Array.CreateInstance(type.GetElementType(), os.ReadInt32());
				for (int i = 0; i < array.Length; ++i)
					array.SetValue(Read(type.GetElementType(), os), i);
				return array;
			}
			if (type.IsGenericType && Helper.HasImplementedRawGeneric(type.GetGenericTypeDefinition(), typeof(System.Collections.Generic.IList<>))) {
				var list = (IList)Activator.CreateInstance(type);
				int count = os.ReadInt32();
				for (int i = 0; i < count; ++i)
					list.Add(Read(type.GetGenericArguments()[0], os));
				return list;
			}
			object value = Activator.CreateInstance(type);
			var fields = Fields(type);
			for (int i = 0; i < fields.Length; ++i) {
				if (fields[i] != null)
					fields[i].SetValue(value, Read(fields[i].FieldType, os));
			}
			return value;
		}

		public void Write(object value, IStream os) {
			Write(value.GetType(), value, os);
		}

		void Write(Type type, object value, IStream os) {
			if (type == typeof(string)) os.WriteString((string)value);
			else if (type == typeof(int)) os.WriteInt32((int)value);
			else if (type == typeof(long)) os.WriteInt64((long)value);
			else if (type == typeof(short)) os.WriteInt32((short)value);
			else if (type == typeof(char)) os.WriteInt32((char)value);
			else if (type == typeof(bool)) os.WriteBoolean((bool)value);
			else if (type == typeof(float)) os.WriteInt32(BitConverter.SingleToInt32Bits((float)value));
			else if (type == typeof(double)) os.WriteInt64(BitConverter.DoubleToInt64Bits((double)value));
			else if (type == typeof(FEFixed)) os.WriteFixed((FEFixed)value);
			else if (type == typeof(FEFixed.DIMI)) os.WriteInt64(((FEFixed.DIMI)value).v);
			else if (type.IsEnum) os.WriteInt64(Convert.ToInt64(value));
			else {
				if (!type.IsValueType) {
					os.WriteBoolean(value != null);
					if (value == null) return;
				}
				if (type.IsArray || value is IList) {
					var list = (IList)value;
					var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
					os.WriteInt32(list.Count);
					for (int i = 0; i < list.Count; ++i)
						Write(elementType, list[i], os);
					return;
				}
				var fields = Fields(type);
				for (int i = 0; i < fields.Length; ++i) {
					if (fields[i] != null)
						Write(fields[i].FieldType, fields[i].GetValue(value), os);
				}
			}
		}

		/// <summary>
		/// The public instance fields, with null in place of the [Ignore] ones.
		/// </summary>
		static FieldInfo[] Fields(Type type) {
			var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
			for (int i = 0; i < fields.Length; ++i) {
				if (fields[i].IsDefined(typeof(IgnoreAttribute), true))
					fields[i] = null;
			}
			return fields;
		}

		public object JsonRead(Type type, string json) {
			return typeof(DeJson.Serializer).GetMethod("Read").MakeGenericMethod(type).Invoke(null, new object[] { json });
		}

		public string JsonWrite(object value) {
			return DeJson.Serializer.Write(value);
		}
	}
}
