/*
 * Ranking award tables: named lists of rank entries, each with its drops.
 */
using System.Collections.Generic;
using Util;
namespace garderel.cfg{
	public class rankAward {
		[PrimaryKey]
		public int id;
		public string name;
		public class _award {
			public int rank;
			public _item[] dps;
		}
		[ExcelX2]
		public List<_award> awards;
	}
}
