/*
 * Robot AI profiles: decision interval, back and attack weights, skill cast rate, and quality star
 * ranges. Per-round entries set coin, place and level-up counts, and soldier weights.
 */
using System.Collections.Generic;
using Util;
using DIMI = FEFixed.DIMI;
namespace garderel.cfg{
	public class robotAI {
		[PrimaryKey]
		public int id;
		public string name;
		public int cdMs;//每隔多久做出一次行动决策(连续操作会产生多次,但有最低deltaMs)
		public DIMI bk;//后卫权重
		public DIMI go;//进攻权重
		public DIMI skillRate;//技能施放概率
		public class _quality {
			public int quality;
			public int starBegin;
			public int starEnd;
		}
		public _quality[] qualitys;
		public class _round {
			public int round;
			public DIMI coin;//0.1平分钱
			public int[] placeAndLvUp;//奇数位为占位数，偶数位为占位后升级数
			public _weight[] soldiers;
		}
		[ExcelX2]
		public List<_round> rounds;
	}
}
