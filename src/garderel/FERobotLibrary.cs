/*
 * Holds two static tables. The first stores precomputed random talent codes per star count, which
 * RandTalent draws from. The second keeps, for each previous emotion, a stack of counts of the
 * emotions that followed it, ordered by a comparer on the counter; Query reports its top entry.
 * RandTalent returns only 0 until Initialize has run. One shared lock guards Put and Query.
 */
using System;
using System.Collections.Generic;
using Util;

namespace garderel
{
    public class FERobotLibrary
    {
        /// <summary>
        /// Keyed by star count 0 to 19; each list holds 100 encoded talent combinations.
        /// </summary>
        static Dictionary<int, List<long>> talents = new Dictionary<int, List<long>>();
        public static void Initialize()
        {
            // A constant seed gives FastRandom the same starting state on every run.
            var rand = new FastRandom(0);
            int[] tlTmp = new int[20];
            //配置表数据按星级分配
            var starCountAndRandTalent = garderel.tab.obj.Inst().Find(it => it.type == 1);
            // For star count i, the first i slots each get one random talent from stars[0..i-1]
            // and the rest stay 0. For example, i = 2 fills slots 0 and 1 from stars[0] and
            // stars[1]. So i = 0 yields 100 all-zero combinations, and stars needs at least 19
            // entries for i = 19.
            for (int i = 0; i < tlTmp.Length; ++i)
            {
                var all = new List<long>();
                for (int ii = 0; ii < 100; ++ii)
                {
                    //清空
                    for (int iii = 0; iii < tlTmp.Length; ++iii)
                    {
                        tlTmp[iii] = 0;
                    }
                    //星级内随机天赋
                    for (int iii = 0; iii < i; ++iii)
                    {
                        var index = rand.Next(starCountAndRandTalent.stars[iii].talentIds.Length);
                        tlTmp[iii] = starCountAndRandTalent.stars[iii].talentIds[index];
                    }
                    all.Add(starCountAndRandTalent.Encode(tlTmp));
                }
                // Dictionary.Add throws if the key already exists, so a second call to Initialize
                // fails here.
                talents.Add(i, all);
            }
        }
        /// <summary>
        /// Returns one of the 100 precomputed codes for star, chosen with the caller's rand. A star
        /// outside 0 to 19, or any star before Initialize, gives 0.
        /// </summary>
        internal static long RandTalent(int star, FastRandom rand)
        {
            List<long> all;
            if (talents.TryGetValue(star, out all))
            {
                return all[rand.Next(all.Count)];
            }
            return 0L;
        }

        
        /// <summary>
        /// Keyed by the previous emotion id; each stack counts how often each emotion id was put
        /// after it.
        /// </summary>
        static Dictionary<int, BinaryStack<EmoteCount>> ems = new Dictionary<int, BinaryStack<EmoteCount>>();
        static object obj = new object();
        class EmoteCount
        {
            public int counter;
            public int emotionId;
        }
        /// <summary>
        /// Records that emotion current followed prev. It creates prev's stack on first use and
        /// starts a new follower at counter 1.
        /// </summary>
        public static void Put(int current, int prev)
        {
            lock (obj)
            {
                BinaryStack<EmoteCount> stack;
                if(!ems.TryGetValue(prev, out stack))
                {
                    // The comparer negates CompareTo, so larger counters order before smaller
                    // ones.
                    ems.Add(prev, stack = new BinaryStack<EmoteCount>((x, y) => -x.counter.CompareTo(y.counter)));
                }
                var index = stack.Find(it => it.emotionId == current);
                if(index >= 0)
                {
                    // Before an increment could overflow, every counter in the stack is halved,
                    // which keeps their rough ratios. For example, int.MaxValue becomes
                    // 1073741823, then 1073741824 after the +1.
                    if(stack[index].counter == int.MaxValue)
                    {
                        for (int i = 0; i < stack.count; ++i)
                        {
                            stack[i].counter /= 2;
                        }
                    }
                    // A new EmoteCount is stored rather than editing in place, presumably so the stack
                    // reorders on assignment.
                    var em = new EmoteCount
                    {
                        counter = stack[index].counter + 1,
                        emotionId = current
                    };
                    stack[index] = em;
                }
                else
                {
                    stack.Add(new EmoteCount
                    {
                        counter = 1,
                        emotionId = current
                    });
                }
            }
        }
        /// <summary>
        /// Returns the emotion id of the stack's Peek entry for prev, or -1 when prev has no stack
        /// or Peek yields null.
        /// </summary>
        internal static int Query(int prev)
        {
            lock (obj)
            {
                BinaryStack<EmoteCount> stack;
                if (ems.TryGetValue(prev, out stack))
                {
                    var em = stack.Peek();
                    return em != null ? em.emotionId:-1;
                }
                return -1;
            }
        }
    }
}
