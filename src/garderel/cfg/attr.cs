using Util;
using garderel.tab;
namespace garderel.cfg {
	//===Table===
	public class attr {
		/// <summary>
		/// Attribute ids group by value kind, as the notes below list.
		/// </summary>
		[PrimaryKey]
		public int id;
		//1-8数值
		//101-118 float
		//119-122 int
		public string desValue; 	//如果此属性为 数值，显示的文本
		/// <summary>
		/// Used when the attribute is shown as a percentage instead of a raw number.
		/// </summary>
		public string desPercent; 	//如果此属性为 百分比，显示的文本
		public string icon;			//图标
	}
}
