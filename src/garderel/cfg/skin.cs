/*
 * Skin definitions with type, display text, resource id, cost and acquisition text.
 */
using System;
using Util;
namespace garderel.cfg{
	//===Table===
	public class skin {
		[PrimaryKey]
		public int id;
		/// <summary>
		/// Values skip 3 and 4, so casting those numbers yields unnamed Type values.
		/// </summary>
		public enum Type {
			SoldierSkin = 1,//士兵皮肤
			HeroSkin=2,//英雄皮肤
			SceneSkin=5,//场景皮肤
			AvatarSkin=6,//头像皮肤
			FrameSkin=7,//头像框
			BubbleSkin=8,//气泡框
		};
		public Type type;
		public string name;
		public string icon;
		public string des;
		public int resId;
		public _item cost;
		public string getDes;
	}
}
