/*
 * Weighted hang-up log lines, each linked to a map id.
 */
using Util;
namespace garderel.cfg{
	public class hangUpLog {
		[PrimaryKey]
		public int id;
		public string des;
		public int weight;
		public int mapId;
	}
}
