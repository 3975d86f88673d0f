/*
 * Dialog scripts keyed by a string id. Each holds an ordered list of conversation steps with
 * speaker, model resource, background change, options, action, text lines, voice and delay.
 */
using System.Collections.Generic;
using Util;
namespace garderel.cfg{
	public class dialog {
		[PrimaryKey]
		public string id;
		public string name;
		public class _res {
			public int resId;
			public float yRot;
			public float scale;
		}
		/// <summary>
		/// Members after Nothing take implicit values 1, 2 and 3, so inserting a member renumbers
		/// every member after it.
		/// </summary>
		public enum _bgtype {
			Nothing=0,//不修改状态
			Black,//黑场(16:9)
			Clear,//关闭黑场
			Switch,//切换背景
		}
		public class _conversation {
			public string name;

			public _res res;

			public _bgtype bgtype;

			public string background;

			public string[] locationOrOptions;
			public string action;

			public string[] chinese;

			public string  voice;
			public float delay;

        }

        [ExcelX2]
		public List<_conversation> convs;
	}
}
