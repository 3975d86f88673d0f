namespace garderel.simulate
{
    /// <summary>
    /// Names one battle object by its type and unique id; two objects of different types may share
    /// a uniqueId. The default value is Empty, which names no object and tests false as a bool.
    /// </summary>
    public struct EntityId
    {
        public static readonly EntityId Empty = new EntityId();

        public Obj3DType type;
        public long uniqueId;

        public EntityId(Obj3DType type, long uniqueId)
        {
            this.type = type;
            this.uniqueId = uniqueId;
        }

        public static bool operator ==(EntityId a, EntityId b)
        {
            return a.type == b.type && a.uniqueId == b.uniqueId;
        }

        public static bool operator !=(EntityId a, EntityId b)
        {
            return !(a == b);
        }

        /// <summary>
        /// True for any id but Empty, so `if (id)` and `!id` test whether an object is named.
        /// </summary>
        public static implicit operator bool(EntityId id)
        {
            return id != Empty;
        }

        public override bool Equals(object obj)
        {
            return obj is EntityId && this == (EntityId)obj;
        }

        public override int GetHashCode()
        {
            return ((int)type << 24) ^ uniqueId.GetHashCode();
        }
    }
}
