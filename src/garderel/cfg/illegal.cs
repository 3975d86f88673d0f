/*
 * Records that pair an id with a description text.
 */
using Util;
namespace garderel.cfg{
	public class illegal {
		[PrimaryKey]
		public int id;
		public string des;
	}
}
