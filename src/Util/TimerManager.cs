using System;
using System.Collections.Generic;

namespace Util
{
    /// <summary>
    /// The client's clocks and per-frame callbacks. GameManager ticks it once a frame: due timers
    /// run first, then onFrameUpdate.
    /// </summary>
    public class TimerManager : Singleton<TimerManager>
    {
        /// <summary>
        /// Server times count milliseconds from here.
        /// </summary>
        public static readonly DateTime twepoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        class Timer
        {
            public Action act;
            public int intervalMs;
            public float dueMs;
        }

        readonly List<Timer> m_timers = new List<Timer>();

        public readonly ParamActions onFrameUpdate = new ParamActions();

        /// <summary>
        /// The fight's own clock in ms while a fight runs, -1 otherwise.
        /// </summary>
        public int timeSync = -1;

        public long serverTimeMs { get { return (long)(DateTime.UtcNow - twepoch).TotalMilliseconds; } }

        /// <summary>
        /// Milliseconds on the clock of that type.
        /// </summary>
        public float TimeGet(TimeType type)
        {
            switch (type)
            {
                case TimeType.RealTime: return UnityEngine.Time.realtimeSinceStartup * 1000;
                case TimeType.SyncTime: return timeSync;
                default: return UnityEngine.Time.time * 1000;
            }
        }

        /// <summary>
        /// Calls act every intervalMs of game time until Remove.
        /// </summary>
        public void Add(Action act, int intervalMs)
        {
            m_timers.Add(new Timer() { act = act, intervalMs = intervalMs, dueMs = TimeGet(TimeType.Time) + intervalMs });
        }

        public void Remove(Action act)
        {
            m_timers.RemoveAll(it => it.act == act);
        }

        public void Update()
        {
            float now = TimeGet(TimeType.Time);
            foreach (var timer in m_timers.ToArray())
            {
                if (now < timer.dueMs || !m_timers.Contains(timer)) continue;
                timer.dueMs = now + timer.intervalMs;
                timer.act();
            }
            onFrameUpdate.Fire();
        }
    }
}
