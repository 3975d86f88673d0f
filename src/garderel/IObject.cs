/*
 * Serves as the base for battle entities. It stores the room, unique id and zone, and leaves type,
 * config id, camp, position and direction to subclasses. Subclasses call Initialize to set the
 * stored fields. After that only the zone can change, through ChangeZone.
 */
using Util;
using garderel.simulate;

namespace garderel
{
    public abstract class IObject : AutoRelease
    {
        IFEBattle m_room;
        long m_uId;
        int m_zone;

        public abstract Obj3DType type { get; }
        public abstract int mId { get; }
        public abstract Camp camp { get; }
        public abstract Camp __camp { get; }
        public abstract FEVector2D GetPosition();
        public abstract FEVector2D GetDirection();

        public IFEBattle room { get { return m_room; } }
        public long uId { get { return m_uId; } }
        /// <summary>
        /// A new EntityId is built on every read from the subclass type and the unique id, so an id
        /// read before Initialize carries uId 0.
        /// </summary>
        public EntityId eId { get { return new EntityId(type, m_uId); } }
        public int zone { get { return m_zone; } }

        /// <summary>
        /// A subclass override should call this method, or the room, uId and zone stay at their
        /// defaults.
        /// </summary>
        protected virtual void Initialize(IFEBattle room, long uId, int zone)
        {
            m_room = room;
            m_uId = uId;
            m_zone = zone;
        }

        /// <summary>
        /// This is the only way to change the zone after initialization, and it changes nothing
        /// else.
        /// </summary>
        internal void ChangeZone(int zone)
        {
            m_zone = zone;
        }
    }
}
