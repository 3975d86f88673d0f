/*
 * Chat rate rows keyed by type, with a value and an int rate array.
 */
using Util;
namespace garderel.cfg{
	public class robotChat {
		[PrimaryKey]
		public int type;
		public int value;
		public int[] rate; 
	}
}
