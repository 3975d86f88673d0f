/*
 * Syntax quiz settings: hp, count, time, drops, and audio for right and wrong answers.
 */
using Util;
namespace garderel.cfg{
	//===Table===
	public class knowSyntax {
		[PrimaryKey]
		public int id;
		public string name;
		public int hp;
		public int count;
		public int time;
		public _item[] dps;
		public string rightAudio;
		public string wrongAudio;
	}
}
