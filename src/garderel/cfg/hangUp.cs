using Util;
namespace garderel.cfg{
	/// <summary>
	/// Time fields are in minutes; rewards repeat each interval up to max.
	/// </summary>
	public class hangUp {
		[PrimaryKey]
		public int id;
		public string name;
		public int durationMin;//奖励时长
		public int intervalMin;//产出间隔
		public int max;//最大允许离线时间
		public int additive;//每次产出后增加多少时长
		public int normDropId;//基本奖励
		public int adDropId;//广告奖励
	}
}
