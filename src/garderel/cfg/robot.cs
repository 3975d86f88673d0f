/*
 * Robot opponents with name, icon, levels, and heroes that each carry a skin index.
 */
using Util;
namespace garderel.cfg{
	public class robot {
		[PrimaryKey]
		public int id;
		public string name;
		public string icon;
		public int lv;
		public int pvpLv;//此值用于比赛前匹配机器人,也用于战力计算
		public class _hero {
			public int mId;
			public int skinIdx;//-1表示系统皮肤
		}
		public _hero[] heros;
	}
}
