// Stand-in for the game's remote TTS service, which TtsSpeak reaches at the address GamePath.xml gives
// (debug/@tts). It answers MaryTTS-style requests, GET /process?INPUT_TEXT=…&LOCALE=…&…, with a WAV of
// the text spoken by espeak-ng (Debian package espeak-ng): 16-bit mono PCM at espeak-ng's 22050 Hz.
// LOCALE picks the espeak-ng voice ("en_US" gives "en-us"; none: espeak-ng's default); VOICE names a
// MaryTTS voice, which espeak-ng does not have, so it is not used. A request without INPUT_TEXT gets
// 400, a failed espeak-ng 500 with its message.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public sealed class TtsService : IDisposable
{
    readonly HttpListener m_listener = new HttpListener();

    /// <summary>
    /// Listens on 127.0.0.1 at port until disposed.
    /// </summary>
    public TtsService(int port)
    {
        m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        m_listener.Start();
        Task.Run(Serve);
    }

    public void Dispose()
    {
        m_listener.Close();
    }

    async Task Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await m_listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Answer(context));
        }
    }

    static void Answer(HttpListenerContext context)
    {
        var query = Query(context.Request.Url.Query);
        string text;
        int status = 200;
        byte[] body;
        if (context.Request.Url.AbsolutePath != "/process" || !query.TryGetValue("INPUT_TEXT", out text))
        {
            status = 400;
            body = Encoding.UTF8.GetBytes("GET /process?INPUT_TEXT=…");
        }
        else
        {
            string locale;
            query.TryGetValue("LOCALE", out locale);
            string error;
            body = Speak(text, string.IsNullOrEmpty(locale) ? null : locale.Replace('_', '-').ToLowerInvariant(), out error);
            if (body == null)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(error);
            }
        }
        context.Response.StatusCode = status;
        context.Response.ContentType = status == 200 ? "audio/x-wav" : "text/plain; charset=utf-8";
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    /// <summary>
    /// The query's pairs, unescaped ('+' is a space).
    /// </summary>
    static Dictionary<string, string> Query(string query)
    {
        var pairs = new Dictionary<string, string>();
        foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            string value = eq < 0 ? "" : pair.Substring(eq + 1);
            pairs[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
        }
        return pairs;
    }

    /// <summary>
    /// The WAV espeak-ng makes of text (given on its standard input, so no text is taken for an
    /// option), or null and the error.
    /// </summary>
    static byte[] Speak(string text, string voice, out string error)
    {
        var start = new ProcessStartInfo("espeak-ng") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        start.ArgumentList.Add("--stdout");
        if (voice != null)
        {
            start.ArgumentList.Add("-v");
            start.ArgumentList.Add(voice);
        }
        try
        {
            using (var process = Process.Start(start))
            {
                var stderr = process.StandardError.ReadToEndAsync();
                var wav = new MemoryStream();
                var stdout = process.StandardOutput.BaseStream.CopyToAsync(wav);
                var stdin = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false));
                stdin.Write(text);
                stdin.Close();
                stdout.Wait();
                process.WaitForExit();
                error = "espeak-ng: " + stderr.Result.Trim();
                if (process.ExitCode != 0 || wav.Length <= 44)
                    return null;
                // Writing to a pipe, espeak-ng leaves the RIFF and data sizes of its 44-byte header
                // unknown (0x7ffff000 and up); they are set to what was written.
                byte[] bytes = wav.ToArray();
                BitConverter.GetBytes(bytes.Length - 8).CopyTo(bytes, 4);
                BitConverter.GetBytes(bytes.Length - 44).CopyTo(bytes, 40);
                return bytes;
            }
        }
        catch (Exception e)
        {
            error = "espeak-ng: " + e.Message;
            return null;
        }
    }
}
