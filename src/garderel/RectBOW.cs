/*
 * Hit-tests an object's circle, of radius logicSize, against an oriented box; Fly slides the box
 * along its own direction by d.
 */
using garderel;
using physic;

namespace garderel
{
    class RectBOW : IBOW
    {
        public OrientedBox obox;
        private Circle circle;

        public RectBOW(FEVector2D orign, FEFixed length, FEFixed width, FEVector2D dir)
        {
            obox = new OrientedBox(orign, dir, length, width);
        }

        public bool Hit(FEDriveAIObj obj)
        {
            var op = obj.GetPosition();
            circle = new Circle(op, obj.entity.logicSize);

            return Collision.CheckCircleAndOrientedBox(circle, obox);
        }

        public void Fly(FEFixed d)
        {
            obox.center += obox.dir * d;
        }
    }

}
