/*
 * Emotion sets per channel, each a named array of emo strings.
 */
using Util;
namespace garderel.cfg{
	//===Table===
	public class emotion {
		[PrimaryKey]
		public int id;
		public int channel;
		public string name;
		public string[] emo;
	}
}
