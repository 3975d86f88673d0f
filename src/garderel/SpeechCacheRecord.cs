using System;
using UnityEngine;

namespace garderel
{
    /// <summary>
    /// Records one voice message from the default microphone, for at most AudioRecord.LENGTH seconds at
    /// 16000 Hz. When the recording stops, what was heard goes, resampled by Resample to 16-bit 8000 Hz
    /// mono, to the callback given at its start, with a Bf for the native codec. Without a microphone
    /// nothing is recorded.
    /// </summary>
    public class SpeechCacheRecord
    {
        const int Frequency = 16000;

        AudioClip m_clip;
        Action<Resample, Bf> m_done;
        Resample m_resample = new Resample();
        Bf m_bf = new Bf();

        public bool recording { get { return m_clip != null; } }

        public void StartRecordAudio(Action<Resample, Bf> done)
        {
            if (recording || Microphone.devices.Length == 0)
                return;

            m_done = done;
            m_clip = Microphone.Start(null, false, AudioRecord.LENGTH, Frequency);
        }

        /// <summary>
        /// Ends the recording; the callback is called only when some samples were heard.
        /// </summary>
        public void StopRecordAudio()
        {
            if (!recording)
                return;

            int samples = Microphone.GetPosition(null);
            Microphone.End(null);
            var data = new float[samples * m_clip.channels];
            m_clip.GetData(data, 0);
            m_resample.SetData(data, m_clip.frequency, m_clip.channels);
            m_clip = null;

            if (samples > 0)
                m_done(m_resample, m_bf);
        }
    }
}
