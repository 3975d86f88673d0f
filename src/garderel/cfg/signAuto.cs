/*
 * Sign schedules: a loop flag and accumulated item rewards for each date.
 */
using System.Collections.Generic;
using Util;
using garderel.tab;
namespace garderel.cfg{
	//===Table===
	public class signAuto {
		[PrimaryKey]
		public int id;
		public bool loop;
		public class _day {
			public int date;
			public _item[] accum;
		}
		[ExcelX2]
		public List<_day> days;
	}
}
