/*
 * Records listing a set of hero ids under one key.
 */
using garderel.tab;
using Util;
namespace garderel.cfg{
	//===Table===
	public class heroFree {
		[PrimaryKey]
		public int id;
		public int[] heroIds;
	}
}
