using System.Collections.Generic;
using Util;
namespace garderel.cfg{
	//===Table===
	public class revent {
		/// <summary>
		/// 主键
		/// </summary>
		[PrimaryKey]
		public int id;//随机事件只有一个item组,可以包含多个条目;
		/// <summary>
		/// Values allowed for the type field.
		/// </summary>
		public const int _Shop=1;
		public const int _Dialog=2;
		/// <summary>
		/// 时间类型
		/// 1，商店
		/// </summary>
		public int type;
		/// <summary>
		/// 对应类型的UI资源
		/// </summary>
		public string res;
		public class _drop {
			public int type;
			public int id;
			public int count;
		}
		/// <summary>
		/// Weighted shop entry, valid between minT and maxT.
		/// </summary>
		public class _Its
		{
			public int minT;//在time内
			public int maxT;
			public int buyCost;
			public _drop dp;
			public int weight;
		}

		[ExcelX2]
		public List<_Its> its;
	}
}
