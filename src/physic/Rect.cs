/*
 * Axis-aligned rectangle stored as min and max bounds, with width, height, centre and size worked
 * out on each read.
 */
namespace physic;

public struct Rect
{
    public FEFixed   xMin;
    public FEFixed   xMax;
    public FEFixed   yMin;
    public FEFixed   yMax;

    public FEFixed  width
    {
        get { return xMax - xMin; }
    }

    public FEFixed height
    {
        get { return yMax - yMin; }
    }

    public FEFixed centerX
    {
        get { return (xMax + xMin) / 2; }
    }

    public FEFixed centerY
    {
        get { return (yMax + yMin) / 2; }
    }

    public FEVector2D center { get { return new FEVector2D(centerX, centerY); } }
    public FEVector2D size { get { return new FEVector2D(width, height); } }

    public Rect(FEFixed xMin, FEFixed xMax, FEFixed yMin, FEFixed yMax) {
        this.xMin = xMin;
        this.xMax = xMax;
        this.yMin = yMin;
        this.yMax = yMax;
    }
    
    /// <summary>
    /// Half the size goes each way: center (4,2) and size (2,6) give x from 3 to 5 and y from −1 to
    /// 5.
    /// </summary>
    public Rect(FEVector2D center, FEVector2D size) {
        this.xMin = center.x - size.x / 2;
        this.xMax = center.x + size.x / 2;
        this.yMin = center.y - size.y / 2;
        this.yMax = center.y + size.y / 2;
    }

    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // The bounds are cast to float for text output only.
        sb.Append("xMin:").Append((float)xMin).Append("xMax:").Append((float)xMax).Append("yMin:").Append((float)yMin).Append("yMax:").Append((float)yMax);
        return sb.ToString();
    }
}
