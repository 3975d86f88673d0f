/*
 * Item definitions: type, quality, display text and icons, merge recipes, purchase drop ids, sell
 * price and lifetime, with named ids for common items. IsFragment scans every loaded item's
 * recipes to tell whether an id is used as a material.
 */
using System;
using Util;
using garderel.tab;
namespace garderel.cfg{
	//===Table===
	public class item {
		[PrimaryKey]
		public int id;
		public const int PlayerExp1=1;
		public const int Coin2 = 2;
		public const int Diamond3 = 3;
		public const int Repute7=7;
		public const int ObjSkinFrag8=8;
		public const int AvatarFrameworkFrag9=9;
		public const int ChatFrameworkFrag10=10;
		public const int __CoinFight98=98;
		public const int __ExpFight99=99;
		public enum Type:int {
			Token=1,//游戏代币
			Item=2,//道具
			Obj=3,//装备
			ObjSkin=4,//装备皮肤
			AvatarFramework=5,//头像框架
			ChatFramework=6,//气泡框架
		}
		public Type type;
		public int quality;//品质
		public string name;//英语
		public string icon;
		public string bigIcon;
		public string boxOpenIcon;
		public string des;
		public class _merge {
			public int main;//主材料
			public int subs;//辅材料
			public int count;//消耗数量
		}
		public _merge[] mergeCost;//合成此物品需要的材料
		public int[] dropId;//购买道具时，使用此掉落包里计算的结果;
		//id==dropId[x]!=0 为直接道具，否则出售掉落包里所有的道具
		public _item[] sellPrice;//出售时的价格
		public int lifeTime;//所有时间都是UTC秒
		public string gainDes;

		/// <summary>
		/// Walks the records from last to first through each recipe entry and returns true on the
		/// first main or subs match. For example, a recipe {main 8, subs 9} makes both 8 and 9
		/// fragments. The cost grows with records times entries.
		/// </summary>
		public static bool IsFragment(int mId) {
			var recs=CSingleton<tab.item>.Inst().RecordList;
			for (var i=recs.Count-1;i>=0;--i) {
				var cost = recs[i].mergeCost;
				for (var j=0;j<cost.Length;++j) {
					if (cost[j].main==mId||cost[j].subs==mId)
						return true;
				}
			}
			return false;
		}

	}
}
