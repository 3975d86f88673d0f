/*
 * UniqueIdMaker hands out sequential ids from a counter that callers seed with Reset. AttrInfo and
 * CreateInfo are plain value bundles for an object's attributes and its creation parameters.
 */
using Util;

namespace garderel
{
    // 唯一id，用于仇恨列表，AI操作列表
    // 需要保证整个系统范围内是唯一的
    // PVP的时候，需要保证双方这里是完全一致的！！
    public struct UniqueIdMaker
    {
        private int m_uniqueSId;

        public UniqueIdMaker(int uniqueId)
        {
            // Clearing this first lets the struct constructor call Reset before all fields are
            // assigned.
            this = new UniqueIdMaker();
            Reset(uniqueId);
        }

        public void Reset(int uniqueId)
        {
            m_uniqueSId = uniqueId;
        }

        public int Get()
        {
            // Returns the raw counter, not the 24-bit value IncThenGet hands out.
            return m_uniqueSId;
        }

        public int IncThenGet()
        {
            m_uniqueSId = m_uniqueSId + 1;
            // The counter itself is not masked, so ids wrap: from 0x00FFFFFF the next call stores
            // 0x01000000 and returns 0.
            return m_uniqueSId & 0x00FFFFFF; // 对象全局唯一ID，低24位，
        }
    }

    public struct AttrInfo
    {
        public int mId;
        public long talent;
        public int lv;
        public int skin;

        /// <summary>
        /// Only mId is given; talent, lv and skin start at zero.
        /// </summary>
        public AttrInfo(int mId)
        {
            this.mId = mId;
            this.talent = 0;
            this.lv = 0;
            this.skin = 0;
        }
    }

    public struct CreateInfo
    {
        public IAttacker owner;
        public bool dieWithOwner;
        public FEVector2D pos;
        public FEVector2D dir;
        public bool isSummonOut;
        public int zone;
        internal CreateInfo(IAttacker owner, bool dieWithOwner, FEVector2D pos, FEVector2D dir, bool isSummonOut, int zone)
        {
            this.owner = owner;
            this.dieWithOwner = dieWithOwner;
            this.pos = pos;
            this.dir = dir;
            this.isSummonOut = isSummonOut;
            this.zone = zone;
        }
    }
}
