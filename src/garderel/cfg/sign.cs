/*
 * Sign records that link a box number to a drop id.
 */
using Util;
namespace garderel.cfg{
	//===Table===
	public class sign {
		[PrimaryKey]
		public int id;
		public int box;
		public int dropId;
	}
}
