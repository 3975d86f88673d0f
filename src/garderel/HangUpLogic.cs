/*
 * Builds idle-mode results from config tables and a seeded FastRandom. GetResult reads the map's
 * hangUp row and fills a Result with its duration, its interval and one weighted log draw per
 * elapsed interval. UpdateEvent keeps a caller-owned list of timed events: it drops expired ones,
 * then makes weighted draws for elapsed intervals until the list holds MAX entries. Both methods
 * build a new FastRandom from randSeed on every call.
 */
using config;
using System.Collections.Generic;
using garderel.cfg;
using garderel.vellabex;
using Util;

namespace garderel
{
    public class HangUpLogic
    {
        /// <summary>
        /// This is the cap on how many live events UpdateEvent lets the list hold.
        /// </summary>
        const int MAX = 3;

        /// <summary>
        /// This is a reusable output holder: GetResult clears both lists before filling it, so the
        /// caller can pass the same instance again.
        /// </summary>
        public class Result
        {
            public int maxTimeMin = 0;
            public int intervalMin = 0;
            public List<hangUpLog> logs = new List<hangUpLog>();
            public List<_item> dps = new List<_item>();
        }

        /// <summary>
        /// This method overwrites result in place. It makes timeMin / interval weighted draws and
        /// adds a drawn row only if its des text is non-empty. For example, with timeMin 125 and an
        /// interval of 30 it makes 4 draws.
        /// </summary>
        public static void GetResult(int mapId, int randSeed, List<int> heroIds, int totalStar, int timeMin, Result result)
        {
            hangUp cfg = CSingleton<tab.hangUp>.Inst().Find(mapId);
            result.maxTimeMin = cfg.durationMin;
            result.intervalMin = cfg.intervalMin;

            result.logs.Clear();
            result.dps.Clear();
            // A config interval of zero or less counts as one minute.
            if (result.intervalMin <= 0) result.intervalMin = 1;

            FastRandom r = new FastRandom((uint)randSeed);
            List<hangUpLog> logCfgs = new List<hangUpLog>();

            // Integer division drops partial intervals, so a timeMin below the interval gives zero
            // reports and no candidate list is built.
            int reports = timeMin / result.intervalMin;
            if (reports > 0)
            {
                for (int i = 0; i < CSingleton<tab.hangUpLog>.Inst().RecordList.Count; ++i)
                {
                    hangUpLog logCfg = CSingleton<tab.hangUpLog>.Inst().RecordList[i];
                    // A row qualifies if it names this map or if its mapId is zero or negative,
                    // which marks it as shared by every map.
                    if (logCfg.mapId == mapId || (!(logCfg.mapId > 0)))
                    {
                        logCfgs.Add(logCfg);
                    }
                }
            }

            for (int t = 0; t < reports; ++t)
            {
                int index = r.Select(logCfgs, it => it.weight);
                // A draw on a row with empty text still uses a random value but adds no log, so
                // the log count can be lower than the report count.
                if (!string.IsNullOrEmpty(logCfgs[index].des))
                {
                    result.logs.Add(logCfgs[index]);
                }
            }
        }

        /// <summary>
        /// The method changes result in place. Times are in seconds, since elapsed time is divided
        /// by 60 to get minutes and lifeMin is multiplied by 60.
        /// </summary>
        public static void UpdateEvent(int randSeed, long startTime, long now, List<HangUpEventNotify.Event> result)
        {
            // clear out of data
            for (int i = result.Count - 1; i >= 0; --i)
            {
                if (result[i].endTime <= now) result.RemoveAt(i);
            }

            FastRandom r = new FastRandom((uint)randSeed);
            hangUp hangUpCfg = CSingleton<tab.hangUp>.Inst().First();
            // Interval count is (1 + elapsed minutes) / the interval from the first hangUp row.
            // For example, with 3600 seconds elapsed and an interval of 30, it is (1 + 60) / 30 =
            // 2.
            int reports = (int)(1 + (now - startTime) / 60) / hangUpCfg.intervalMin;
            List<hangUpEvent> eventCfgs = CSingleton<tab.hangUpEvent>.Inst().RecordList;
            // The loop counts down from the latest interval, and each pass uses one draw, even
            // when the drawn event is skipped.
            for (int i = reports - 1; i >= 0; --i)
            {
                if (result.Count >= MAX)
                {
                    break;
                }

                hangUpEvent eventCfg = eventCfgs[r.Select(eventCfgs, it => it.weight)];
                // An event is added only if it has a taskId and its id is not already in the list,
                // so each id appears at most once.
                if (eventCfg.taskId > 0 && !result.Exists(it => it.id == eventCfg.id))
                {
                    // The event starts at interval i and lives lifeMin minutes. For example, with
                    // i = 1, an interval of 30 and lifeMin 20, it ends 1800 + 1200 = 3000 seconds
                    // after start. At 3600 seconds elapsed that has already passed, so it is not
                    // added.
                    long endTime = startTime + i * 60 * hangUpCfg.intervalMin + eventCfg.lifeMin * 60;
                    if (endTime > now)
                    {
                        result.Add(new HangUpEventNotify.Event
                        {
                            id = eventCfg.id,
                            endTime = endTime,
                        });
                    }
                }
            }
        }
    }
}
