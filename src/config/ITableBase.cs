/*
 * Contract for a config table that reads and writes itself over an IStream with a given serializer
 * and reports its record count.
 */
using Util;
namespace config{
	public interface ITableBase {
		void Write(IStream os,ICfgSerializer ser);
		void Read(IStream os,ICfgSerializer ser);
		int count { get; }
	}
}
