/*
 * Interval timer counting milliseconds: Update returns true once the accumulated time reaches the
 * interval and keeps the remainder. For example, with an interval of 100 and 90 already passed,
 * Update(30) returns true and leaves 20.
 */
namespace garderel
{
    public struct Refresher
    {
        int m_activeMs;
        int m_passedMs;
        public int GetActiveMs()
        {
            return m_activeMs;
        }
        public int GetPassedMs()
        {
            return m_passedMs;
        }
        public Refresher(int activeMs, int passedMs = 0): this()
        {
            Reset(activeMs, passedMs);
        }
        /// <summary>
        /// A negative passedMs, the default, keeps the accumulated time.
        /// </summary>
        public void Reset(int activeMs, int passedMs = -1)
        {
            m_activeMs = activeMs;
            if (passedMs >= 0)
            {
                m_passedMs = passedMs;
            }
        }
        public bool Update(int deltaMs)
        {
            m_passedMs += deltaMs;
            if (m_passedMs < m_activeMs)
            {
                return false;
            }
            m_passedMs -= m_activeMs;
            return true;
        }
    }
}
