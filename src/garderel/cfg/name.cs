/*
 * Name parts, a first and a second string, stored under an id.
 */
using Util;
namespace garderel.cfg{
	public class name {
		[PrimaryKey]
		public int id;
		public string first;
		public string second;
	}
}
