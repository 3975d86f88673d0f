/*
 * Records voice chat and plays it back as AMR through native encoder and decoder handles, which
 * Initialize creates and UnInitialize frees. On recording, the recorder hands resampled 16-bit PCM
 * to AMRCompress. That method feeds the encoder in chunks, and EncodeCallback collects the encoded
 * frames in a local buffer that it flushes into the static Buffer. On playback, AMRDecompress
 * feeds encoded data to the decoder, and DecodeCallback converts each frame to floats and writes
 * it into aclip.clip for MusicManager to play. SaveClip writes the raw PCM out as a WAV file.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Util;

namespace garderel
{
    public class SpeechManager : Singleton<SpeechManager>
    {
        /// <summary>
        /// One shared 128 KB store for the most recent encoded recording. RecordStart resets it and
        /// RecordDoing appends to it.
        /// </summary>
        public class Buffer
        {
            private static int m_pos = 0;
            private static float m_time = 0;
            private static byte[] m_buffer = new byte[1024 * 128];

            public static byte[] buffer { get { return m_buffer; } }
            public static int dataLength { get { return m_pos; } }
            public static float audioLength { get { return m_time; } }

            public static void RecordInit(float time)
            {
                m_time = time;
            }

            public static void RecordStart()
            {
                m_pos = 0;
            }

            /// <summary>
            /// A count of 0 or less ends the recording. A chunk that would reach the end of the
            /// buffer is not copied, and m_pos stays where it was.
            /// </summary>
            public static void RecordDoing(byte[] data, int offset, int count)
            {
                if (count <= 0)
                {
                    RecordFinish();
                    return;
                }

                if (m_pos + count < m_buffer.Length)
                {
                    Array.Copy(data, offset, m_buffer, m_pos, count);
                    m_pos += count;
                }
            }

            public static void RecordFinish()
            {

            }
        }

        Resample cd = new Resample();
        AMRVisit ad = new AMRVisit();
        Bf bf = new Bf();
        float[] fBuffer = new float[320];
        private bool m_hasDevice;
        private IntPtr m_encoder;
        private IntPtr m_decoder;
        int m_bufferPos;
        byte[] m_buffer = new byte[1000];

        public AudioRecord aclip = new AudioRecord();
        public SpeechCacheRecord recorder = new SpeechCacheRecord();

        public void Initialize()
        {
            m_encoder = AMRCodec.EncoderInit();
            m_decoder = AMRCodec.DecoderInit();
            // Mono clip of 80000 samples at 8000 Hz, which is 10 seconds. Decoded audio is written
            // into it from the start on each playback.
            aclip.clip = UnityEngine.AudioClip.Create("cc", 10000 * 8, 1, 8000, false);

            string[] devices = UnityEngine.Microphone.devices;
            m_hasDevice = devices.Length > 0;
        }

        public void UnInitialize()
        {
            AMRCodec.EncoderUnInit(m_encoder);
            AMRCodec.DecoderUnInit(m_decoder);
        }

        #region request

        public void StartRecordAudio()
        {
            recorder.StartRecordAudio(AMRCompress);
        }

        public void StopRecordAudio()
        {
            recorder.StopRecordAudio();
        }

        public bool IsRecording()
        {
            return recorder.recording;
        }

        #endregion
        #region chat

        public void Play(AudioChatData data)
        {
            AMRDecompress(data, bf);
            MusicManager.Inst().MicrophonePlay(aclip.clip, aclip.totalSamples);
        }

        /// <summary>
        /// Feeds cv.buffer to the encoder in chunks of up to 4096 samples, passing count * 2 bytes
        /// because samples are 16-bit. With 10000 samples the chunks are 4096, 4096 and 1808, and
        /// the next pass computes 0 and stops.
        /// </summary>
        public void AMRCompress(Resample cv, Bf temp)
        {
            Buffer.RecordInit(cv.time);
            try
            {
                AMRCodec.EncoderStart(m_encoder, EncodeCallback);

                int offset = 0;
                while (true)
                {
                    int count = 1024 * 4;
                    if (offset + count >= cv.samples)
                        count = cv.samples - offset;
                    if (count <= 0)
                        break;

                    Marshal.Copy(cv.buffer, offset, temp.cpp, count);
                    AMRCodec.EncoderInput(m_encoder, temp.cpp, count * 2);
                    offset += count;
                }

                AMRCodec.EncoderStop(m_encoder);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Pulls up to 4096 bytes at a time from ad into bf.cpp until GetData returns 0 or less.
        /// Decoded output arrives through DecodeCallback while the input is fed.
        /// </summary>
        public void AMRDecompress(AudioChatData ad, Bf bf)
        {
            try
            {
                AMRCodec.DecoderStart(m_decoder, DecodeCallback);

                int offset = 0;
                while (true)
                {
                    int read = ad.GetData(bf.cpp, offset, 1024 * 4);
                    if (read <= 0)
                        break;

                    AMRCodec.DecoderInput(m_decoder, bf.cpp, read);
                    offset += read;
                }

                AMRCodec.DecoderStop(m_decoder);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex.Message);
            }
        }

        /// <summary>
        /// A frameCounter of 0 starts a new recording, and 0 or more appends an encoded frame. A
        /// negative value marks the end: it flushes what is left and finishes. Once a frame would
        /// fill the 1000-byte local buffer, the buffered bytes go to Buffer first and the frame
        /// goes into the emptied buffer.
        /// </summary>
        private void EncodeCallback(int frameCounter, IntPtr buffer, int bufferSize)
        {
            if (frameCounter == 0)
            {
                m_bufferPos = 0;
                Buffer.RecordStart();
            }

            if (frameCounter >= 0)
            {
                if (m_bufferPos + bufferSize < m_buffer.Length)
                {
                    Marshal.Copy(buffer, m_buffer, m_bufferPos, bufferSize);
                    m_bufferPos += bufferSize;
                }
                else
                {
                    Recording();
                    Marshal.Copy(buffer, m_buffer, m_bufferPos, bufferSize);
                    m_bufferPos += bufferSize;
                }
            }
            else
            {
                Recording();
                Buffer.RecordFinish();
            }
        }

        private void Recording()
        {
            if (m_bufferPos > 0)
            {
                Buffer.RecordDoing(m_buffer, 0, m_bufferPos);
                m_bufferPos = 0;
            }
        }

        /// <summary>
        /// bufferSize is in bytes, so samples is half of it. Each 16-bit sample is divided by 32768
        /// to scale it to -1..1 and then doubled. Frames are written one after another at the clip
        /// position kept in totalSamples, which frame 0 resets.
        /// </summary>
        private void DecodeCallback(int frameCounter, IntPtr buffer, int bufferSize)
        {
            if (frameCounter == 0)
                aclip.totalSamples = 0;

            if (frameCounter >= 0)
            {
                int samples = bufferSize / 2;
                Marshal.Copy(buffer, bf.sBuffer, 0, samples);
                for (int i = 0; i < samples; i++)
                    fBuffer[i] = bf.sBuffer[i] * 2 / 32768.0f;

                aclip.clip.SetData(fBuffer, aclip.totalSamples);
                aclip.totalSamples += samples;
            }
        }
        #endregion

        /// <summary>
        /// samples is clamped to cv.samples. The native helper writes a 16-bit mono WAV header for
        /// samples * 2 data bytes, and then the PCM follows in chunks of 1024 samples, low byte
        /// first. With 2500 samples the chunks are 1024, 1024 and 452.
        /// </summary>
        public void SaveClip(Bf bf, Resample cv, int samples, string name)
        {
            if (samples > cv.samples)
                samples = cv.samples;

            var fs = File.Create(name);
            var temp = new byte[1024 * 2];
            int count = AMRCodec.WavWriteHeader(bf.cpp, cv.sampleRate, 16, 1, samples * 2);
            Marshal.Copy(bf.cpp, temp, 0, count);
            fs.Write(temp, 0, count);

            int offset = 0;
            while (true)
            {
                count = temp.Length / 2;
                bool last = offset + count >= samples;
                if (last)
                    count = samples - offset;
                for (int i = 0; i < count; i++)
                {
                    short v = cv.buffer[offset + i];
                    temp[i * 2 + 0] = (byte)((v) & 0xff);
                    temp[i * 2 + 1] = (byte)((v >> 8) & 0xff);
                }
                fs.Write(temp, 0, count * 2);
                if (last)
                    break;

                offset += count;
            }

            fs.Close();
        }
    }
}
