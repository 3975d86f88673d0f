/*
 * Circular sector given by apex, unit direction, radius and half-angle, tested against points and
 * circles.
 */
namespace physic;

public struct Sector {
    public FEVector2D center;
    public FEFixed radius;
    public FEVector2D dir;
    public FEFixed angle;

    public Sector(FEVector2D from, FEVector2D dir, FEFixed radius, FEFixed angle) {
        this.center = from;
        this.dir = dir.normalized;
        this.radius = radius;
        this.angle = angle;
    }

    public bool CollidingPoint(FEVector2D c) {
        FEVector2D diff = c - center;
        // A point is inside when it is strictly nearer than the radius and its direction lies
        // within angle of dir, compared through cosines so no inverse trigonometry is needed.
        if (diff.sqrMagnitude < radius * radius)
        {
            var half = FEFixed.Cos(angle);
            return dir.Dot(diff.normalized) > half;
        }

        return false;
    }

    public bool AboutColliding(Circle circle)
    {
        var diff = circle.center - center;
        var d = diff.magnitude;
        // Centres that almost coincide count as a hit.
        if (d < FEFixed.Th4) return true;
        if (d >= circle.radius + radius) return false;
        // The half-angle is widened by circle.radius / d scaled with Rad2Deg; once the widened
        // angle reaches 180 or more, every direction qualifies.
        var deltaAngle = angle + circle.radius / d * FEFixed.Rad2Deg;
        if (deltaAngle < 180)
        {
            return dir.Dot(diff / d) > FEFixed.Cos(deltaAngle);
        }
        
        return true;
    }

    public bool CollidingCircle(Circle circle) {
        FEVector2D diff = circle.center - center;
        FEFixed radius = this.radius + circle.radius;
        // The sum of radii serves as a quick rejection.
        if (diff.sqrMagnitude < radius * radius)
        {
            var half = FEFixed.Cos(angle);
            var s = FEFixed.Sin(angle);
            if (dir.Dot(diff.normalized) > half) return true;//判断这个点是否在扇形角度内
            // p1 and p2 are the far ends of the two boundary edges, at angle on either side of dir
            // and at distance radius.
            var p1 = center + dir.RotateS(new FEVector2D(half, s)) * this.radius;
            var p2 = center + dir.RotateS(new FEVector2D(half, -s)) * this.radius;
            // The Det signs pick the boundary edge on the circle's side, and only that edge is
            // tested against the circle.
            if (FEVector2D.Det(p1 - center, circle.center - center) > 0)
            {
                Ray ray = new Ray(center, p1);
                if (Collision.CheckRayCircle(ray, circle)) return true;
            }
            else if (FEVector2D.Det(p2 - center, circle.center - center) < 0)
            {
                Ray ray = new Ray(p2, center);
                if (Collision.CheckRayCircle(ray, circle)) return true;
            }

            return false;
        }

        return false;
    }
}
