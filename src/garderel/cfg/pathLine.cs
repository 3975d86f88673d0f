/*
 * Path lines: an entry, an int points array and a norm flag.
 */
using Util;
namespace garderel.cfg{
	//===Table===
	public class pathLine {
		[PrimaryKey]
		public int id;
		public int entry;
		public int[] points;
		public bool norm;
	}
}
