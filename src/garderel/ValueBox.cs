namespace garderel
{
    /// <summary>
    /// An int that may be missing: empty holds no value and equals no boxed int, not even 0.
    /// </summary>
    public struct ValueBox
    {
        public static readonly ValueBox empty = new ValueBox();

        private bool m_has;
        private int m_value;

        public static explicit operator ValueBox(int value)
        {
            return new ValueBox { m_has = true, m_value = value };
        }

        public static bool operator ==(ValueBox a, ValueBox b)
        {
            return a.m_has == b.m_has && a.m_value == b.m_value;
        }

        public static bool operator !=(ValueBox a, ValueBox b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is ValueBox && this == (ValueBox)obj;
        }

        public override int GetHashCode()
        {
            return m_has ? m_value : 0;
        }
    }
}
