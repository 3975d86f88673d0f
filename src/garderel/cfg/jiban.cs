/*
 * jiban records: display data, a tag, one _cond with an op char, and a _skidef naming a SkillType
 * and mId.
 */
using garderel.tab;
using Util;
namespace garderel.cfg{
	//===Table===
	public class jiban {
		[PrimaryKey]
		public int id;
		public string name;
		public string icon;
		public _skiTag tag;
		public string des;

		public class _cond {
			public int mId;
			public int lv;
			public char op;//>、<、|、&
			public int count;
		}
		public _cond cond;

		public class _skidef {
			public SkillType type;
			public int mId;
		}
		public _skidef skidef;
	}
}
