/*
 * Weighted hang-up events, each tied to a task id with a lifeMin value.
 */
using Util;
namespace garderel.cfg{
	public class hangUpEvent {
		[PrimaryKey]
		public int id;
		public int taskId;
		public string des;
		public int weight;
		public int lifeMin;
	}
}
