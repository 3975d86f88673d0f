/*
 * Path point records, each holding an ordered array of Grid coordinates.
 */
using Util;
namespace garderel.cfg{
	//===Table===
	public class pathPoint {
		[PrimaryKey]
		public int id;
		public Grid[] coords;
	}
}
