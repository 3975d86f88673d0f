// Stand-in for Unity's WWW (UnityEngine.dll): file URLs are read from disk, others go through
// HttpClient (a POST when there is data); a coroutine that yields it waits until isDone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IEnumerator, IDisposable
    {
        static readonly HttpClient m_http = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task m_task;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            m_task = Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://")) bytes = System.IO.File.ReadAllBytes(new Uri(url).LocalPath);
                    else
                    {
                        var response = postData == null ? await m_http.GetAsync(url) : await m_http.PostAsync(url, new ByteArrayContent(postData));
                        var headers = new Dictionary<string, string>();
                        foreach (var h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                        foreach (var h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                        responseHeaders = headers;
                        bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
        }

        public string url { get; private set; }
        public bool isDone { get { return m_task.IsCompleted; } }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
        public string error { get; private set; }

        /// <summary>
        /// A blank texture standing for the downloaded image.
        /// </summary>
        public Texture2D texture { get { return bytes == null ? null : new Texture2D(1, 1) { name = url }; } }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        /// <summary>
        /// Unity reports a growing fraction while the download runs; here progress jumps straight
        /// from 0 to 1 when the task completes.
        /// </summary>
        public float progress { get { return isDone ? 1 : 0; } }

        /// <summary>
        /// The samples of a downloaded 16-bit PCM WAV (its fmt and data chunks); nothing plays here.
        /// Anything else gives a clip with no samples.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            // threeD, stream and audioType are never read, so an MPEG or OGGVORBIS download is not
            // decoded as Unity would decode it.
            int channels = 1, frequency = 16000, at = 12;
            var samples = new float[0];
            while (bytes != null && at + 8 <= bytes.Length)
            {
                string chunk = System.Text.Encoding.ASCII.GetString(bytes, at, 4);
                int size = Math.Min(BitConverter.ToInt32(bytes, at + 4), bytes.Length - at - 8);
                if (size < 0) break;
                if (chunk == "fmt ") { channels = BitConverter.ToInt16(bytes, at + 10); frequency = BitConverter.ToInt32(bytes, at + 12); }
                if (chunk == "data") { samples = new float[size / 2]; for (int i = 0; i < samples.Length; ++i) samples[i] = BitConverter.ToInt16(bytes, at + 8 + i * 2) / 32768f; }
                at += 8 + size + (size & 1);
            }
            var clip = AudioClip.Create(url, samples.Length / channels, channels, frequency, false);
            clip.SetData(samples, 0);
            return clip;
        }

        public object Current { get { return null; } }
        public bool MoveNext() { return !isDone; }
        public void Reset() { }
        public void Dispose() { }
    }
}
