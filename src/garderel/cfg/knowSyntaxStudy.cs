/*
 * Study records, each an ordered list of title and description entries under one id.
 */
using System.Collections.Generic;
using Util;
namespace garderel.cfg{
	//===Table===
	public class knowSyntaxStudy {
		[PrimaryKey]
		public int id;
		public string name;
		public class _content {
			public string title;
			public string des;
		}

		[ExcelX2]
		public List<_content> contents;
	}
}
