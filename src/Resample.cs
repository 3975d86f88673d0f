/// <summary>
/// Converts interleaved float audio into a mono 16-bit buffer at a fixed 8000 Hz. Each SetData call
/// replaces buffer and samples, and time gives the result's length in seconds.
/// </summary>
public class Resample
{
    public short[] buffer { get; private set; }
    public int sampleRate { get { return 8000; } }
    public int samples { get; private set; }
    public float time { get { return samples / (float)sampleRate; } }

    public void SetData(float[] data, int srcSampleRate, int srcChannels, int srcOffset = 0, int srcSamples=0)
    {
        if(srcOffset < 0)
        {
            srcOffset = 0;
        }

        // Counts the frames left after the offset; srcSamples is clamped to this count, and 0 or
        // less means all of them.
        int dataOffset = data.Length / srcChannels - srcOffset;
        if(srcSamples <= 0 || srcSamples > dataOffset)
        {
            srcSamples = dataOffset;
        }

        // The long cast keeps srcSamples times 8000 from overflowing int.
        samples = (int)((long)srcSamples * sampleRate / srcSampleRate);
        buffer = new short[samples];

        if (srcSampleRate > sampleRate)
        {
            // 下采样
            for (long n = 0; n < samples; n++)
            {
                // Averages every channel value across a window of source frames, mixing to mono;
                // e.g. 44100 Hz stereo averages frames 0-4 for output 0 and frames 5-10 for output
                // 1.
                long begin = (srcOffset + n * srcSampleRate / sampleRate) * srcChannels;
                long end = (srcOffset + (n + 1) * srcSampleRate / sampleRate) * srcChannels;
                long sum = 0;
                for (long s = begin; s < end; s++)
                {
                    sum += (long)(data[s] * short.MaxValue);
                }

                buffer[n] = (short)(sum / (end - begin));
            }
        }
        else
        {
            // 上采样
            for (long n = 0; n < samples; n++)
            {
                // Takes the first channel of the nearest earlier source frame, repeating frames
                // when the source rate is lower.
                long t = (srcOffset + n * srcSampleRate / sampleRate) * srcChannels ;
                buffer[n] = (short)(data[t] * short.MaxValue);
            }
        }
    }


}
