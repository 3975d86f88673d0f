/*
 * Knowledge type records; their sub-entries use string ids even though the parent id is an int.
 */
using System.Collections.Generic;
using Util;
namespace garderel.cfg{
	//===Table===
	public class knowType {
		[PrimaryKey]
		public int id;
        public string name;
        public class _sub {
            public string id;
            public string name;
        }
        [ExcelX2]
        public List<_sub> subs;
    }
}
