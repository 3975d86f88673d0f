/*
 * Mail templates with title, text, drops and a day count; BAGFULL, PVPRANK and NEWPLAYER name
 * fixed template ids.
 */
using Util;
namespace garderel.cfg{
	//===Table===
	public class mail {
		[PrimaryKey]
		public int id;
		public const int BAGFULL=1;
		public const int PVPRANK=2;
		public const int NEWPLAYER=101;
		public string title;
		public string des;
		public _item[] drops;
		public int day;
	}
}
