/*
 * Hit-tests an object's circle against a ring sector around center that faces dir, lying between
 * the inner and outer radii. Initialize sets the shape, and Fly widens both radii by d. Hit caches
 * the object's circle, offset and distance in fields that the two private checks read.
 */
using garderel;

namespace garderel
{
    class SectorBOW : IBOW
    {
        public FEVector2D center;

        public FEFixed inner;
        public FEFixed outer;

        public FEVector2D dir;
        public FEFixed angle;

        private physic.Circle circle;
        private FEFixed magnitude;
        private FEVector2D d;


        public void Initialize(FEVector2D center, FEFixed inner, FEFixed outer, FEVector2D dir, FEFixed angle)
        {
            this.center = center;
            this.inner = inner;
            this.outer = outer;
            this.dir = dir;
            this.angle = angle;
        }

        public bool Hit(FEDriveAIObj obj)
        {
            circle.center = obj.GetPosition();
            circle.radius = obj.entity.logicSize;

            d = circle.center - center;
            magnitude = d.magnitude;
            // An object within FEFixed.Th2 of the center counts as hit, which also keeps the next
            // division away from a zero magnitude.
            if (magnitude < FEFixed.Th2)
                return true;
            d /= magnitude;

            return InsideOutter(outer) && OutsideInner(inner);
        }

        public void Fly(FEFixed d)
        {
            inner += d;
            outer += d;
        }

        private bool InsideOutter(FEFixed radius)
        {
            if (magnitude >= circle.radius + radius)
                return false;

            // The angle a is in degrees: angle plus the object's radius over the ring radius,
            // converted from radians. The test passes when d lies within a of dir on either side,
            // and at 180 or more every direction passes. The dot test treats dir and the
            // normalised d as unit vectors.
            FEFixed a = angle + circle.radius / radius * FEFixed.Rad2Deg;
            if (a < 180)
            {
                return dir.Dot(d) > FEFixed.Cos(a);
            }
            return true;
        }

        private bool OutsideInner(FEFixed radius)
        {
            // An object beyond the inner edge minus its radius counts as outside. Nearer than
            // that, only directions outside the widened angle do.
            if (magnitude > inner - circle.radius)
                return true;
            FEFixed a = angle + circle.radius / radius * FEFixed.Rad2Deg;
            if (a < 180)
            {
                return dir.Dot(d) <= FEFixed.Cos(a);
            }
            return false;
        }
    }
}
