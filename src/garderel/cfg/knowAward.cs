/*
 * Knowledge award records with a name, a drop list and a num value.
 */
using Util;
namespace garderel.cfg{
	//===Table===
	public class knowAward {
		[PrimaryKey]
		public int id;
		public string name;
		public _item[] drops;
		public int num;
	}
}
