/*
 * FEMain is the owner's plain entity. FEMorph rebuilds an entity from a new AttrInfo and tells
 * clients, but does nothing when either the type or the mId already matches.
 */
using garderel.cfg;
using garderel.tab;

namespace garderel
{
    public class FEMain : IFEEntity
    {
        public FEMain(FEDriveAIObj owner) : base(owner) { }
    }

    public class FEMorph : IFEEntity
    {
        public FEMorph(FEDriveAIObj owner) : base(owner) { }

        private int m_type;
        public void Morph(int type, int mId)
        {
            if(m_type == type || info.mId == mId) return;

            m_type = type;
            switch(m_type)
            {
            case 0:
                Initialize(new AttrInfo(mId));
                break;
            default:
                Initialize(new AttrInfo(mId));
                // For any non-zero type, the base attributes that Initialize just built are
                // replaced by the owner's main entity values.
                this.m_baseEntity = owner.main.BaseEntity;
                break;
            }
            ClientNotify.obj.Fire(owner, ClientDisplay.Morph);
        }
    }
}
