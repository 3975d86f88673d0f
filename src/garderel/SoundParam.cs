namespace garderel
{
    /// <summary>
    /// One sound-parameter row of SPManager, read from and written to JSON by DeJson (public
    /// fields). No caller reads a field of it yet.
    /// </summary>
    public class SoundParam
    {
    }
}
