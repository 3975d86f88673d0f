// Stand-in for the native AMR-NB codec library (P/Invoke, "AMRCodec"; no registry serves it), with the
// members SpeechManager and ChatModel call. It is a working codec of its own frame format, not AMR:
// 16-bit little-endian mono PCM goes in, cut into frames of 160 samples (20 ms at 8000 Hz, as AMR-NB);
// each frame is one byte holding its sample count (1..160) and then one G.711 mu-law byte per sample.
// The decoder turns such frames back into 16-bit PCM. Input may arrive in pieces of any size; each side
// keeps what does not yet make a whole frame. Compiled into the game assembly.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static class AMRCodec
{
    /// <summary>
    /// Called once per frame with its number (0 for the first after Start) and the frame's bytes, which
    /// are valid only during the call; after the last frame Stop calls it with -1, IntPtr.Zero and 0.
    /// </summary>
    public delegate void Callback(int frameCounter, IntPtr buffer, int bufferSize);

    // Samples in a whole frame.
    const int FrameSamples = 160;

    class Codec
    {
        public bool encoder;
        public Callback callback;
        public int frameCounter;
        public readonly List<byte> pending = new List<byte>();
        // Big enough for a decoded frame (320 bytes) and an encoded one (161 bytes).
        public readonly IntPtr output = Marshal.AllocHGlobal(FrameSamples * 2);
        public readonly byte[] frame = new byte[FrameSamples * 2];
    }

    static IntPtr Init(bool encoder)
    {
        return GCHandle.ToIntPtr(GCHandle.Alloc(new Codec() { encoder = encoder }));
    }

    static Codec Get(IntPtr handle)
    {
        return (Codec)GCHandle.FromIntPtr(handle).Target;
    }

    static void UnInit(IntPtr handle)
    {
        var h = GCHandle.FromIntPtr(handle);
        Marshal.FreeHGlobal(((Codec)h.Target).output);
        h.Free();
    }

    static void Start(IntPtr handle, Callback callback)
    {
        var codec = Get(handle);
        codec.callback = callback;
        codec.frameCounter = 0;
        codec.pending.Clear();
    }

    static void Input(IntPtr handle, IntPtr data, int size)
    {
        var codec = Get(handle);
        var bytes = new byte[size];
        Marshal.Copy(data, bytes, 0, size);
        codec.pending.AddRange(bytes);
        while (true)
        {
            // A whole frame: 160 samples for the encoder, the count byte and its samples for the decoder.
            int need = codec.encoder ? FrameSamples * 2 : (codec.pending.Count > 0 ? 1 + codec.pending[0] : 1);
            if (codec.pending.Count < need)
                break;
            Emit(codec, need);
        }
    }

    static void Stop(IntPtr handle)
    {
        var codec = Get(handle);
        // The encoder sends the samples left as a shorter last frame; a decoder's broken last frame is dropped.
        if (codec.encoder && codec.pending.Count >= 2)
            Emit(codec, codec.pending.Count & ~1);
        codec.pending.Clear();
        codec.callback(-1, IntPtr.Zero, 0);
    }

    static void Emit(Codec codec, int count)
    {
        int size;
        if (codec.encoder)
        {
            int samples = count / 2;
            codec.frame[0] = (byte)samples;
            for (int i = 0; i < samples; i++)
                codec.frame[1 + i] = MuLawEncode((short)(codec.pending[i * 2] | (codec.pending[i * 2 + 1] << 8)));
            size = 1 + samples;
        }
        else
        {
            int samples = count - 1;
            for (int i = 0; i < samples; i++)
            {
                short v = MuLawDecode(codec.pending[1 + i]);
                codec.frame[i * 2] = (byte)(v & 0xff);
                codec.frame[i * 2 + 1] = (byte)((v >> 8) & 0xff);
            }
            size = samples * 2;
        }
        codec.pending.RemoveRange(0, count);
        Marshal.Copy(codec.frame, 0, codec.output, size);
        codec.callback(codec.frameCounter++, codec.output, size);
    }

    /// <summary>
    /// G.711 mu-law: sign, a 3-bit segment and a 4-bit step, inverted.
    /// </summary>
    static byte MuLawEncode(short sample)
    {
        const int bias = 0x84, clip = 32635;
        int s = sample;
        int sign = s < 0 ? 0x80 : 0;
        if (s < 0)
            s = -s;
        if (s > clip)
            s = clip;
        s += bias;
        int exponent = 7;
        for (int mask = 0x4000; (s & mask) == 0 && exponent > 0; mask >>= 1)
            exponent--;
        int mantissa = (s >> (exponent + 3)) & 0x0f;
        return (byte)~(sign | (exponent << 4) | mantissa);
    }

    static short MuLawDecode(byte code)
    {
        const int bias = 0x84;
        int u = ~code & 0xff;
        int s = (((u & 0x0f) << 3) + bias) << ((u >> 4) & 0x07);
        s -= bias;
        return (short)((u & 0x80) != 0 ? -s : s);
    }

    public static IntPtr EncoderInit() { return Init(true); }
    public static void EncoderUnInit(IntPtr encoder) { UnInit(encoder); }
    public static void EncoderStart(IntPtr encoder, Callback callback) { Start(encoder, callback); }
    public static void EncoderInput(IntPtr encoder, IntPtr pcm, int size) { Input(encoder, pcm, size); }
    public static void EncoderStop(IntPtr encoder) { Stop(encoder); }

    public static IntPtr DecoderInit() { return Init(false); }
    public static void DecoderUnInit(IntPtr decoder) { UnInit(decoder); }
    public static void DecoderStart(IntPtr decoder, Callback callback) { Start(decoder, callback); }
    public static void DecoderInput(IntPtr decoder, IntPtr frames, int size) { Input(decoder, frames, size); }
    public static void DecoderStop(IntPtr decoder) { Stop(decoder); }

    /// <summary>
    /// The address size bytes past ptr.
    /// </summary>
    public static IntPtr MemoryOffset(IntPtr ptr, int size)
    {
        return IntPtr.Add(ptr, size);
    }

    /// <summary>
    /// Writes the 44-byte header of a PCM WAV file holding dataBytes bytes of samples at dst and returns
    /// its length, 44.
    /// </summary>
    public static int WavWriteHeader(IntPtr dst, int sampleRate, int bitsPerSample, int channels, int dataBytes)
    {
        var header = new byte[44];
        int blockAlign = channels * bitsPerSample / 8;
        Action<int, string> text = (at, s) => { for (int i = 0; i < 4; i++) header[at + i] = (byte)s[i]; };
        Action<int, int, int> number = (at, v, n) => { for (int i = 0; i < n; i++) header[at + i] = (byte)(v >> (8 * i)); };
        text(0, "RIFF");
        number(4, 36 + dataBytes, 4);
        text(8, "WAVE");
        text(12, "fmt ");
        number(16, 16, 4);
        number(20, 1, 2);   // PCM
        number(22, channels, 2);
        number(24, sampleRate, 4);
        number(28, sampleRate * blockAlign, 4);
        number(32, blockAlign, 2);
        number(34, bitsPerSample, 2);
        text(36, "data");
        number(40, dataBytes, 4);
        Marshal.Copy(header, 0, dst, header.Length);
        return header.Length;
    }
}
