namespace fow
{
    /// <summary>
    /// One revealed field of the fog grid: its centre cell, its shape (0 for a circle) and its
    /// radius.
    /// </summary>
    public struct FOWFieldData
    {
        public Grid center;
        public int shape;
        public int radius;
    }
}
