/*
 * Tests whether an object's circle, of radius logicSize, overlaps a ring around center between the
 * inner and outer radii. Fly widens both radii by the same amount, so the ring travels outward.
 * Hit stores the object's radius and distance in fields that the two private checks then read.
 */
namespace garderel
{
    class CircleBOW : IBOW
    {
        public FEVector2D center;
        public FEFixed inner;
        public FEFixed outer;

        private FEFixed radius;
        private FEFixed m_magnitude;

        public CircleBOW(FEVector2D center, FEFixed inner, FEFixed outer)
        {
            this.center = center;
            this.inner = inner;
            this.outer = outer;
        }

        public bool Hit(FEDriveAIObj obj)
        {
            radius = obj.entity.logicSize;

            FEVector2D d = center - obj.GetPosition();
            m_magnitude = d.magnitude;

            // Example: with inner 2, outer 5 and object radius 1, Hit is true only when the
            // distance from center is strictly between 1 and 6.
            return InsideOutter() && OutsideInner();
        }

        public void Fly(FEFixed d)
        {
            inner += d;
            outer += d;
        }

        bool InsideOutter()
        {
            return m_magnitude < outer + radius;
        }

        bool OutsideInner()
        {
            return m_magnitude > inner - radius;
        }
    }
}
