/*
 * Per-quality display strings: norm, num, spec, fx, and font and outline colors.
 */
using Util;
namespace garderel.cfg{
	//===Table===
	public class quality {
		[PrimaryKey]
		public int id;
		public string norm;
		public string num;
		public string spec;
		public string fx;
		public string fontClr;
		public string outlineClr;
	}
}
