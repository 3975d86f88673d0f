using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Util;
using garderel;

/// <summary>
/// Speaks text by fetching WAV audio from an HTTP text-to-speech service and playing it through
/// MusicManager. Speak puts a request on a queue, and a coroutine started in Initialize drains the
/// queue on each frame. That coroutine first looks for an earlier clip with the same text and
/// voice, and only downloads on a miss. Every played clip goes into a cache of at most 30 entries.
/// </summary>
public class TtsSpeak : Singleton<TtsSpeak>, IPluginLib
{
    public void Initialize(
			AndroidJavaClass unityPlayer, 
			AndroidJavaObject toaster,
			GameObject msgReceiver,
			bool debugMode)
    {
        // These fixed headers are added with Add and never cleared, so a second Initialize call
        // throws on the duplicate keys.
        this.headers.Add("INPUT_TYPE", "TEXT");
        this.headers.Add("OUTPUT_TYPE", "AUDIO");
        this.headers.Add("AUDIO_OUT", "WAVE_FILE");
        this.headers.Add("AUDIO", "WAVE_FILE");

        m_speaker = m_coroutineHelper.StartCoroutine(
            Synthesis(), null);
    }

    public void UnInitialize()
    {
        // Stops the synthesis coroutine and drops any pending requests.
        m_speaker.Kill();
        waiting.Clear();
    }

	public void Update() { }

    public void Speak(string text, Tts tts)
    {
        // Only texts shorter than 256 characters are accepted. The queue is cleared first, so only
        // the newest request waits and older unspoken ones are dropped.
        if (text.Length < 256)
        {
            waiting.Clear();
			waiting.Enqueue(new Wait
			{
				text = text,
				tts = tts,
			});
        }
    }

	Util.Coroutine m_speaker;
    CoroutineHelper m_coroutineHelper = new CoroutineHelper();
	Dictionary<string,string> headers = new Dictionary<string,string>();
	LinkedList<Wait> m_caches = new LinkedList<Wait>();
	Queue<Wait> waiting = new Queue<Wait>();

	struct Wait
	{
		public string text;
		public Tts tts;
		public AudioClip clip;
	}

	IEnumerator Synthesis()
	{
		while (true)
		{
			while (waiting.Count > 0)
			{
				Wait cur = waiting.Dequeue();
				AudioClip audioClip = GetCache(cur.text, cur.tts);
				if (audioClip != null)
				{
					Play(audioClip, cur.text, cur.tts);
					// A cached clip blocks the queue for its full length before the next request
					// is handled.
					yield return WaitSeconds.Delay(audioClip.length);
				}
				else
				{
					StringBuilder sb = new StringBuilder();

                    this.headers["INPUT_TEXT"] = cur.text;
					this.headers["VOICE"] = cur.tts.mode;
					this.headers["LOCALE"] = cur.tts.country;
					sb.Clear();
					bool first = false;
					// Builds the query as key=value pairs joined by '&', with each value escaped,
					// so INPUT_TEXT "hi there" becomes INPUT_TEXT=hi%20there.
					foreach (var kv in this.headers)
					{
						if (!first)
							first = true;
						else 
							sb.Append('&');

						sb.Append(kv.Key).Append('=').Append(System.Uri.EscapeDataString(kv.Value));
					}
                    
                    string service = GamePath.debug.ttsURL;

					using (WWW www = new WWW(service + sb.ToString()))
					{
						yield return www;
						// A failed download or a clip that fails to load is logged or skipped, and
						// the loop moves on to the next request.
						if (string.IsNullOrEmpty(www.error))
						{
                            try
                            {
                                AudioClip clip = www.GetAudioClip(false, false, AudioType.WAV);
                                if (clip != null)
                                {
                                    Play(clip, cur.text, cur.tts);
                                }
                            }
                            catch (System.Exception)
                            {
                                Util.Logger.Instance.Error("tts speak : " + sb.ToString());
                            }
						}
					}
				}
			}

			// Yields once per frame while idle so the endless loop never blocks the main thread.
			yield return null;
		}
	}

	void Play(AudioClip clip, string text, Tts tts)
	{
        MusicManager.Inst().MicrophonePlay(clip, clip.samples);
		m_caches.AddLast(new Wait
		{
			text = text,
			tts = tts,
			clip = clip,
		});
		// Evicts the oldest entry once there are more than 30, keeping the cache at 30.
		if (m_caches.Count > 30)
			m_caches.RemoveFirst();
	}

	/// <summary>
	/// A hit removes the entry, and because the caller then plays the clip and Play appends it
	/// again, a reused clip moves to the end and is evicted last.
	/// </summary>
	AudioClip GetCache(string text, Tts tts)
	{
		LinkedListNode<Wait> it = m_caches.First;
		while (it != null)
		{
			var info = it.Value;
			it = it.Next;
			if (info.text == text && info.tts == tts)
			{
				m_caches.Remove(info);
				return info.clip;
			}
		}
		return null;
	}
}
