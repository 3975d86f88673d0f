namespace physic
{
    /// <summary>
    /// Where a ray first meets a shape; the default value means no hit.
    /// </summary>
    public struct RayResult
    {
        public bool hit;
        public FEVector2D point;
        public FEVector2D normal;
        public FEFixed t;
    }
}
