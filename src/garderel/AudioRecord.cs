/*
 * Pairs a Unity audio clip with a count of its total samples.
 */
namespace garderel
{
    public class AudioRecord
    {
        public const int LENGTH = 10;
        public UnityEngine.AudioClip clip;
        public int totalSamples;
    }
}
