/*
 * Difficulty arrays keyed by a combo value rather than an id.
 */
using Util;
namespace garderel.cfg{
	public class robotDiff {
		[PrimaryKey]
		public int combo;
		public int[] diffs;
	}
}
