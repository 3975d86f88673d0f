/*
 * Multiple-choice questions with four option strings a to d and an answer string.
 */
using Util;
namespace garderel.cfg {
	//===Table===
	public class quiz {
		[PrimaryKey]
		public int id;
		public string question;
		public string a;
		public string b;
		public string c;
		public string d;
		public string answer;
	}
}
