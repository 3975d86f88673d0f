/*
 * Per-hero guide word lists; the record keeps a separate heroId beside its id.
 */
using garderel.tab;
using System.Collections.Generic;
using Util;
namespace garderel.cfg{
	//===Table===
	public class guideCfg {
		[PrimaryKey]
		/// <summary>
		///id=heroId
		/// </summary>
		public int id;
		public int heroId;
		[ExcelX2]
		public List<WordKnow> words;
	}
}
