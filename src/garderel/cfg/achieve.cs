/*
 * Achievement records with per-level entries. FindLv fetches a record through the tab.achieve
 * singleton and returns the entry whose lv matches.
 */
using System.Collections.Generic;
using Util;
using garderel.tab;
namespace garderel.cfg{
	//===Table===
	public class achieve {
		[PrimaryKey]
		public int id;
		[ExcelX2]
		public List<_lv> lvs;
		/// <summary>
		/// List.Find returns null when no entry has the requested lv, so callers must check the
		/// result.
		/// </summary>
		public static _lv FindLv(int id, int lv) {
			var ach = CSingleton<tab.achieve>.Inst().Find(id);
			return ach.lvs.Find(it=>it.lv==lv);
		}
		public class _lv {
			public int lv;
			public int cond;
			public string name;
			public string des;
			public string icon;
			public _item drops;
		}
	}
}
