/*
 * Guide sequences keyed by id. Each holds trigger conditions, a record value, restore targets and
 * an ordered list of sub-steps. A sub-step carries content parameters, a highlight shape, the
 * dialogs before and after it, a resource, an action, a position id and an offset.
 */
using System.Collections.Generic;
using Util;
namespace garderel.cfg{
	public class guide {
		[PrimaryKey]
		public int id;
		public struct _cond {
			public int type;
			public int id;//type==1为关卡sId，type==2为副本dId
			public int value;//type==1为关卡评分，type==2为副本完成时间；
		}
		public _cond[] conds;
		public string name;
		//引导动画
		public class _param{
			public int type;
			public int time;
			//type==1//
			public string param1;
			//type==2//
			public string[] param2;
		}
		public int record;
		/// <summary>
		/// A struct, so each _sub holds its own copy, and x and y default to 0 when unset.
		/// </summary>
		public struct _offset
		{
			public float x;
			public float y;
		}
		public class _sub {
			public int subId;
			public _param content;
			public int shape;//1:圆型2:矩形;
			public string dialogBefore;
			public string dialogAfter;
			public string des;
			public int resId;
			public string action;
			public int posId;
			public _offset offset;
		}
		public _restore[] restores;
		public int restoreId;
		public class _restore {
			public string frame;
			public string button;
		}
		[ExcelX2]
		public List<_sub> subs;
	}
}
