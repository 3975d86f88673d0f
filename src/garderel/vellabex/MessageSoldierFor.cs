/*
 * Two message types write each field as a tag number followed by its value, then end with tag 0.
 * Read loops over tags until it reads one that is not positive, storing each known tag's value in
 * its property.
 */
using Util;



namespace garderel.vellabex
{
	/**
	 * 兵营面板通知
     * 
     * 
     * 属性 hero
	*/ 
    /// <summary>
    /// 兵营面板通知
    /// </summary>
	public class SoldierForNotify : ISerializable
	{
		private int _hero;
		public int hero {
			get {return _hero;} 
			set{ this._hero = value;}
		}

		public void Write(IStream os) {
			// For hero = 7 the stream holds the three ints 1, 7, 0.
			os.WriteInt32(1);
			os.WriteInt32(hero);
			os.WriteInt32(0);
		}
		public void Read(IStream os) {
			int index;
            while ((index=os.ReadInt32()) > 0)
			{
				switch(index) {
					case 1:
						hero = os.ReadInt32();
						break;
			    }
			}
		}
		
		
	}

	/**
	 * 兵营升级战术升星
	 * 
	 * 属性 id
	 * 属性 talentOptIdx
	 * 属性 starIdx
	*/ 
    /// <summary>
    /// 兵营升级战术升星
    /// </summary>
	public class RaxStepRequest : ISerializable
	{
		private int _id;
		public int id {
			get {return _id;} 
			set{ this._id = value;}
		}
		private int _talentOptIdx;
		public int talentOptIdx {
			get {return _talentOptIdx;} 
			set{ this._talentOptIdx = value;}
		}
		private int _starIdx;
		public int starIdx {
			get {return _starIdx;} 
			set{ this._starIdx = value;}
		}

		public void Write(IStream os) {
			os.WriteInt32(1);
			os.WriteInt32(id);
			os.WriteInt32(2);
			os.WriteInt32(talentOptIdx);
			os.WriteInt32(3);
			os.WriteInt32(starIdx);
			os.WriteInt32(0);
		}
		public void Read(IStream os) {
			int index;
            // Fields are matched by tag, not position, so tags 1 to 3 may come in any order; a
            // field whose tag never arrives keeps its current value.
            while ((index=os.ReadInt32()) > 0)
			{
				switch(index) {
					case 1:
						id = os.ReadInt32();
						break;
					case 2:
						talentOptIdx = os.ReadInt32();
						break;
					case 3:
						starIdx = os.ReadInt32();
						break;
			    }
			}
		}
		
		
	}
}
