/*
 * Recommended lineups with difficulty and power text, listing members by id, lv, count and coords.
 */
using Util;
namespace garderel.cfg{
	//===Table===
	public class recommend {
		[PrimaryKey]
		public int id;
		public string name;
		public string diff;
		public string power;
		public string des;
		public class _member {
			public int id;
			public int lv;
			public int count;
			public int[] coords;
		}
		public _member[] members;


	}
}
