namespace garderel
{
    /// <summary>
    /// Handles wave requests for a numbered round.
    /// </summary>
    public interface IRound
    {
        /// <summary>
        /// 请求波次
        /// </summary>
        void WaveJJ(int round);
    }
}
