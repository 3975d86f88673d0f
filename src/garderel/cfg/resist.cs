/*
 * Records giving a name and an icon for each resist id.
 */
using garderel.tab;
using Util;
namespace garderel.cfg{
	//===Table===
	public class resist {
		[PrimaryKey]
		public int id;
		public string name;
		public string icon;
	}
}
