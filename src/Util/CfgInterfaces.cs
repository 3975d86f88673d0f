/*
 * Contracts for moving config data: CSV writing and parsing of rows from a given header-row index,
 * loading a zipped binary blob through a serializer, and typed object read and write over IStream
 * or JSON text.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace Util{
	public interface ICSVSerializer {
		void Marsh(TextWriter os);
		void UnMarsh(List<List<string>> lines,int headerline);
	}
	public interface ICfgBinaryRead {
		void LoadBinaryZipFile(byte[] bytes,ICfgSerializer os);
	}
	public interface ICfgSerializer {
		object Read(Type type,IStream os);
		void Write(object value,IStream os);
		object JsonRead(Type type,string json);
		string JsonWrite(object value);
	}
}
