/*
 * Condition records: name, description, a _finish condition, where it is committed, clue text, and
 * a scene and UI link shape.
 */
using Util;
namespace garderel.cfg{
	//===Table===
	public class fcondtion {
		[PrimaryKey]
		public int id;
		public string name;
		public string des;

		public _finish cond;
		//在这里完成
		public string commitScenario;
		public string clueDes;
		public class _link {
			public string scene;
			public string[] ui;
		}
	}
}
