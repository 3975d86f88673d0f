/*
 * A coroutine yield instruction that is done once the TimerManager clock for its time type passes
 * a deadline fixed at construction; the Delay methods wrap it so a coroutine waits and then may
 * run an action.
 */
using System;
using Util;

namespace garderel
{
    public class WaitSeconds : IYieldInstruction
    {
        TimeType m_timeType;
        float m_endMs = 0;

        WaitSeconds(float sec, TimeType timeType)
        {
            m_timeType = timeType;
            // Deadline in milliseconds: 1.5 s requested at clock 2000 gives 3500.
            m_endMs = sec * 1000 + Singleton<TimerManager>.Inst().TimeGet(m_timeType);
        }

        public bool done
        {
            get
            {
                var time = Singleton<TimerManager>.Inst().TimeGet(m_timeType);
                // The clock must pass the deadline strictly, and a negative clock reading also
                // ends the wait.
                return time > m_endMs || time < 0;
            }
        }

        public static System.Collections.IEnumerator Delay(float delaySec, TimeType timeType = TimeType.Time)
        {
            if (delaySec > 0)
                yield return new WaitSeconds(delaySec, timeType);
            else
                yield return null;
        }

        public static System.Collections.IEnumerator Delay(Action action, float delaySec, TimeType timeType = TimeType.Time)
        {
            // A non-positive delay still yields once, so action runs only when the coroutine is
            // resumed, not on its first step.
            if (delaySec > 0)
            {
                yield return new WaitSeconds(delaySec, timeType);
                action();
            }
            else
            {
                yield return null;
                action();
            }
        }
    }
}
