/*
 * Map battle definitions. Creation settings cover type, icon, count, match and loading times;
 * entry settings cover map id, limit, reborn periods and random backgrounds. Weighted loading tips
 * come last.
 */
using System.Collections.Generic;
using Util;
namespace garderel.cfg{
	public class gmapdef {
		[PrimaryKey]
		public int id;
		public string name;
		public int type;
		public _icon icon;
		public int count;
		public int[] matchTime;//匹配创建等候与失败取消时间
		public int loadingTime;//加载战斗资源时间
		//以上为创建战
		//以下为进入战
		public int mapId;//战斗用的地图
		public string des;
		public int limit;
		public int[] reborn;//自动重生时间周期，当比赛时间截止时重生时间取最小；
		public string[] bgs;//随机背景
		public class _tip {
			public string tip;
			public int weight;
		}
		[ExcelX2]

		public List<_tip> tips;
	}
}
