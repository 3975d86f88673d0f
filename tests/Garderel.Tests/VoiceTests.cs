using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using garderel;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Garderel.Tests
{
    public class VoiceTests
    {
        /// <summary>
        /// The chat script's side of the talk button: it records through SpeechManager and logs the calls.
        /// </summary>
        class Talk : IChatAudioInput
        {
            public readonly List<string> calls = new List<string>();
            public bool fake, fakeRecording;
            public bool recording { get { return fake ? fakeRecording : SpeechManager.Inst().IsRecording(); } }
            public void StartRecord() { calls.Add("StartRecord"); fakeRecording = true; if (!fake) SpeechManager.Inst().StartRecordAudio(); }
            public void StopRecord() { calls.Add("StopRecord"); if (!fake) SpeechManager.Inst().StopRecordAudio(); }
            public void CancelRecord() { calls.Add("CancelRecord"); }
            public void Canceling() { calls.Add("Canceling"); }
            public void Resuming() { calls.Add("Resuming"); }
        }

        static ChatAudioInput Button(Talk talk)
        {
            var button = new GameObject("talk").AddComponent<ChatAudioInput>();
            button.rect.rect = new Rect(0, 0, 200, 80);
            button.input = talk;
            return button;
        }

        static PointerEventData At(float x, float y) { return new PointerEventData() { position = new Vector2(x, y) }; }

        // 440 Hz at half scale, at the rate given.
        static float[] Tone(int rate, int samples)
        {
            return Enumerable.Range(0, samples).Select(i => 0.5f * (float)Math.Sin(2 * Math.PI * 440 * i / rate)).ToArray();
        }

        static SpeechManager Speech()
        {
            Boot.Init();
            if (MusicManager.Inst() == null) new MusicManager();
            var speech = SpeechManager.Inst() ?? new SpeechManager();
            speech.Initialize();
            return speech;
        }

        // Hold the talk button for 1.5 s of a 16 kHz microphone, release it: the clip is resampled to
        // 8 kHz and encoded; the chat message made of it decodes and plays 12000 samples.
        [Fact]
        public void RecordedClipIsEncodedDecodedAndPlayed()
        {
            var speech = Speech();
            UnityEngine.Player.microphone = Tone(16000, 24000);
            try
            {
                var button = Button(new Talk());
                button.OnPointerDown(At(100, 40));
                Assert.True(speech.IsRecording());
                button.OnPointerUp(At(100, 40));
                Assert.False(speech.IsRecording());

                // 12000 samples are 75 frames of a count byte and 160 samples.
                Assert.Equal(75 * 161, SpeechManager.Buffer.dataLength);
                Assert.Equal(1.5f, SpeechManager.Buffer.audioLength);

                var data = SpeechManager.Buffer.buffer.Take(SpeechManager.Buffer.dataLength).ToArray();
                speech.Play(new AudioChatData(7, "ann", "", 0, 0, ChatChannelType.World, 1, 2, data));
                Assert.Equal(12000, speech.aclip.totalSamples);
                var played = new float[12000];
                speech.aclip.clip.GetData(played, 0);
                // Each 8 kHz sample averages two 16 kHz ones (half a step later, 0.4% lower); the client
                // plays at twice the recorded level.
                var heard = Enumerable.Range(0, 12000).Select(n => 2 * 0.996 * 0.5 * Math.Sin(2 * Math.PI * 440 * (n + 0.25) / 8000));
                Assert.All(played.Zip(heard), p => Assert.InRange(p.First - p.Second, -0.04, 0.04));
            }
            finally
            {
                UnityEngine.Player.microphone = null;
                speech.UnInitialize();
            }
        }

        // TtsSpeak asks the TTS stand-in, at the address GamePath.xml gives, to speak a sentence
        // (escaped in the query) and plays the WAV that espeak-ng made; the same sentence again plays
        // from its cache.
        [Fact]
        public void SentenceIsSpokenThroughTheTtsService()
        {
            Boot.Init();
            if (MusicManager.Inst() == null) new MusicManager();
            GamePath.Parse(new Util.XMLParser().Parse(File.ReadAllText(Boot.Data("GamePath.xml"))).SelectSingleNode("application"));
            string setting = GamePath.debug.ttsURL;
            Assert.StartsWith("http://127.0.0.1:", setting);
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            GamePath.debug.ttsURL = setting.Replace(":" + new Uri(setting).Port + "/", ":" + port + "/");

            var played = new List<string>();
            Application.LogCallback log = (message, trace, type) => { if (message.StartsWith("[voice] ")) played.Add(message); };
            Application.logMessageReceived += log;
            var tts = TtsSpeak.Inst() ?? new TtsSpeak();
            var voice = new Tts() { id = 1, mode = "cmu-slt-hsmm", country = "en_US" };
            tts.Initialize(null, null, null, false);
            try
            {
                Func<int, bool> playUntil = count =>
                {
                    var end = DateTime.Now.AddSeconds(20);
                    while (played.Count < count && DateTime.Now < end) { Util.Coroutine.manager.Update(); System.Threading.Thread.Sleep(5); }
                    return played.Count == count;
                };
                using (new TtsService(port))
                {
                    tts.Speak("Tom & Jerry like cheese.", voice);
                    Assert.True(playUntil(1));
                }
                tts.Speak("Tom & Jerry like cheese.", voice);
                Assert.True(playUntil(2));
            }
            finally
            {
                tts.UnInitialize();
                Application.logMessageReceived -= log;
                GamePath.debug.ttsURL = setting;
            }
            // "[voice] URL N samples": espeak-ng speaks at 22050 Hz, this sentence for more than a second.
            Assert.StartsWith("[voice] http://127.0.0.1:" + port + "/process?INPUT_TYPE=TEXT&", played[0]);
            Assert.Contains("&INPUT_TEXT=Tom%20%26%20Jerry%20like%20cheese.&VOICE=cmu-slt-hsmm&LOCALE=en_US ", played[0]);
            Assert.InRange(int.Parse(played[0].Split(' ').Reverse().Skip(1).First()), 22050, 22050 * 5);
            Assert.Equal(played[0], played[1]);
        }

        // Resample: srcOffset frames are skipped; above 8 kHz each sample averages its window over all
        // channels, otherwise it takes the earlier frame's first channel; the count is truncated.
        [Fact]
        public void ResampleSkipsTheOffsetAndMixesOrPicks()
        {
            var cv = new Resample();
            cv.SetData(new float[] { 0, 0, 0, 0.5f, -0.25f, 1 }, 8000, 1, 3);
            Assert.Equal(new short[] { 16383, -8191, 32767 }, cv.buffer);

            // 16 kHz stereo, left 0.5 and right 0, from frame 2 on: 3 frames give one sample.
            var stereo = new float[] { 1, 1, 1, 1, 0.5f, 0, 0.5f, 0, 0.5f, 0 };
            cv.SetData(stereo, 16000, 2, 2);
            Assert.Equal(new short[] { 8191 }, cv.buffer);

            cv.SetData(new float[] { 0.5f, 1, -0.5f, 1 }, 4000, 2);
            Assert.Equal(new short[] { 16383, 16383, -16383, -16383 }, cv.buffer);

            cv.SetData(new float[16000], 44100, 1);
            Assert.Equal(2902, cv.samples);
        }

        // The codec stand-in: PCM in any pieces makes frames of 160 samples and a shorter last one, then
        // -1; frames in any pieces decode to the same count within mu-law's error. SaveClip writes a
        // 44-byte WAV header before the samples asked for, in place of any file there.
        [Fact]
        public void CodecFramesRoundTripAndClipsSaveAsWav()
        {
            var pcm = Enumerable.Range(0, 400).Select(i => (short)(i * 160 - 32000)).ToArray();
            var bytes = new byte[800];
            Buffer.BlockCopy(pcm, 0, bytes, 0, 800);
            var mem = Marshal.AllocHGlobal(800);
            var frames = new List<int>();
            var encoded = new List<byte>();
            var decoded = new List<short>();
            IntPtr encoder = AMRCodec.EncoderInit(), decoder = AMRCodec.DecoderInit();
            try
            {
                AMRCodec.EncoderStart(encoder, (frame, buffer, size) =>
                {
                    frames.Add(frame);
                    var b = new byte[size];
                    if (size > 0) Marshal.Copy(buffer, b, 0, size);
                    encoded.AddRange(b);
                });
                for (int at = 0; at < 800; at += 333)
                {
                    Marshal.Copy(bytes, at, mem, Math.Min(333, 800 - at));
                    AMRCodec.EncoderInput(encoder, mem, Math.Min(333, 800 - at));
                }
                AMRCodec.EncoderStop(encoder);
                Assert.Equal(new[] { 0, 1, 2, -1 }, frames);
                Assert.Equal(161 + 161 + 81, encoded.Count);
                Assert.Equal(new byte[] { 160, 160, 80 }, new[] { encoded[0], encoded[161], encoded[322] });

                AMRCodec.DecoderStart(decoder, (frame, buffer, size) =>
                {
                    var s = new short[size / 2];
                    if (size > 0) Marshal.Copy(buffer, s, 0, s.Length);
                    decoded.AddRange(s);
                });
                for (int at = 0; at < encoded.Count; at += 7)
                {
                    Marshal.Copy(encoded.ToArray(), at, mem, Math.Min(7, encoded.Count - at));
                    AMRCodec.DecoderInput(decoder, mem, Math.Min(7, encoded.Count - at));
                }
                AMRCodec.DecoderStop(decoder);
                Assert.Equal(400, decoded.Count);
                Assert.All(pcm.Zip(decoded), p => Assert.InRange(Math.Abs(p.First - p.Second), 0, Math.Abs(p.First) / 16 + 8));
            }
            finally
            {
                Marshal.FreeHGlobal(mem);
                AMRCodec.EncoderUnInit(encoder);
                AMRCodec.DecoderUnInit(decoder);
            }

            var speech = Speech();
            string file = Path.Combine(Path.GetTempPath(), "voice-" + Guid.NewGuid() + ".wav");
            try
            {
                var cv = new Resample();
                cv.SetData(new float[] { 0.5f, -0.5f, 0.25f }, 8000, 1);
                speech.SaveClip(new Bf(), cv, cv.samples, file);
                var wav = File.ReadAllBytes(file);
                Assert.Equal(44 + 6, wav.Length);
                Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
                Assert.Equal(new[] { 36 + 6, 16, 8000, 16000, 6 }, new[] { 4, 16, 24, 28, 40 }.Select(at => BitConverter.ToInt32(wav, at)));
                Assert.Equal("WAVEfmt ", System.Text.Encoding.ASCII.GetString(wav, 8, 8));
                Assert.Equal(new short[] { 1, 1, 2, 16 }, new[] { 20, 22, 32, 34 }.Select(at => BitConverter.ToInt16(wav, at)));
                Assert.Equal("data", System.Text.Encoding.ASCII.GetString(wav, 36, 4));
                Assert.Equal(new short[] { 16383, -16383, 8191 }, new[] { 44, 46, 48 }.Select(at => BitConverter.ToInt16(wav, at)));

                // Two of the samples saved over it: the file holds them alone.
                speech.SaveClip(new Bf(), cv, 2, file);
                Assert.Equal(44 + 4, File.ReadAllBytes(file).Length);
            }
            finally
            {
                File.Delete(file);
                speech.UnInitialize();
            }
        }

        // Without a microphone nothing records. Pressing outside the button does nothing; leaving it
        // while recording warns, coming back resumes, and releasing outside cancels.
        [Fact]
        public void TalkButtonCancelsOutsideAndNothingRecordsWithoutMicrophone()
        {
            var recorder = new SpeechCacheRecord();
            bool called = false;
            recorder.StartRecordAudio((cv, bf) => called = true);
            Assert.False(recorder.recording);
            recorder.StopRecordAudio();
            Assert.False(called);

            var talk = new Talk() { fake = true };
            var button = Button(talk);
            button.OnPointerDown(At(300, 40));
            button.OnPointerDown(At(10, 10));
            button.OnPointerExit(At(300, 40));
            button.OnPointerEnter(At(10, 10));
            button.OnPointerUp(At(300, 40));
            Assert.Equal(new[] { "StartRecord", "Canceling", "Resuming", "CancelRecord" }, talk.calls);
        }
    }
}
