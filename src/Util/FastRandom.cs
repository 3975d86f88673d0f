/*
 * Generates deterministic pseudo-random numbers whose whole state is the uint persudoSeed. Each
 * draw advances that state by one step of a multiply-and-split recurrence that uses the
 * Park–Miller constants. Integer ranges, booleans and FEFixed fractions all come from Next(limit),
 * a draw between 0 and limit - 1. The shuffle, sampling and weighted-selection helpers build on
 * Range and Next, so the same seed always gives the same results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Util
{
    public class FastRandom
    {
        private const int limit = 100000000;
        public uint persudoSeed { get; private set; }

        private uint persudoRandom()
        {
            // Example: seed 1 gives q 0 and r 1, so the next state is 16807. The arithmetic is
            // unsigned, so when q * 2836 exceeds r * 16807 the subtraction wraps around.
            uint q = persudoSeed / 127773;
            uint r = persudoSeed % 127773;

            persudoSeed = r * 16807 - q * 2836;
            // A zero state would stay zero forever, since 0 splits into q 0 and r 0, so it is
            // replaced with uint.MaxValue.
            if (persudoSeed == 0)
                persudoSeed += 0xFFFFFFFF;
            return persudoSeed;
        }

        public override string ToString()
        {
            return persudoSeed.ToString();
        }

        public FastRandom()
        {
            // Seeds from the tick count, so generators created within the same tick produce the
            // same sequence.
            Initialise((uint)Environment.TickCount);
        }
        public FastRandom(uint seed)
        {
            Initialise(seed);
        }

        public void Initialise(uint seed)
        {
            persudoSeed = seed;
        }

        public int Next()
        {
            return (int)persudoRandom();
        }
        public uint NextUInt()
        {
            return persudoRandom();
        }
        public int Next(int upperBound)
        {
            if (upperBound <= 0) throw new ArgumentOutOfRangeException("upperBound", upperBound, "upperBound must be > 0");
            // A bound of 1 returns 0 without advancing the state.
            return (upperBound > 1) ? (int)(persudoRandom() % upperBound) : 0;
        }
        public int Range(int lowerBound, int upperBound)
        {
            // Gives a value in [lowerBound, upperBound) when upper exceeds lower. Example:
            // Range(3, 7) with a draw of 12345678 gives 12345678 % 4 = 2, so the result is 5.
            // Equal bounds divide by zero and throw.
            return Next(limit) % (upperBound - lowerBound) + lowerBound;
        }
        public FEFixed Range(FEFixed lowerBound, FEFixed upperBound)
        {
            FEFixed tempFloat = FEFixed.New(Next(limit), limit);
            return ((upperBound - lowerBound) * tempFloat) + lowerBound;
        }
        public FEFixed Range01()
        {
            return FEFixed.New(Next(limit), limit);
        }
        public bool Range01(FEFixed value)
        {
            return Range01() < value;
        }
        public bool NextBool()
        {
            return Next(limit) % 2 == 1;
        }

        //包含全部
        public FEVector2D onUnitCircle
        {
            get
            {
                FEFixed angle = Range01() * 360;
                return new FEVector2D(FEFixed.Cos(angle), FEFixed.Sin(angle));
            }
        }
        //包含全部
        public FEVector3D onUnitSphere
        {
            get
            {
                FEFixed ar = Range01() * 360;
                FEFixed ae = Range01() * 180 - 90;
                FEFixed e = FEFixed.Cos(ae);
                return new FEVector3D(FEFixed.Cos(ar) * e, FEFixed.Sin(ar) * e, FEFixed.Sin(ae));
            }
        }

        public void Shuffle<T>(IList<T> option)
        {
            // Each position swaps with an index drawn from the whole list, including positions
            // already visited.
            for (int i = 0; i < option.Count; i++)
            {
                T temp = option[i];
                int randomIndex = Next(option.Count);
                option[i] = option[randomIndex];
                option[randomIndex] = temp;
            }
        }
        public int[] Between(int min, int max, int count, bool allowDuplicate = false)
        {
            // count is clamped to [0, max - min], so Between(1, 5, 10) returns all of 1..4 in
            // random order. With allowDuplicate the pool never shrinks, so values may repeat.
            if (count > max - min)
            {
                count = max - min;
            }
            if (count < 0)
            {
                count = 0;
            }
            var lit = new int[count];
            if (count > 0)
            {
                var list = new List<int>(count);
                for (int i = min; i < max; i++)
                {
                    list.Add(i);
                }
                for (int i = 0; i < count; i++)
                {
                    int index = Range(0, list.Count);
                    lit[i] = list[index];
                    if (!allowDuplicate)
                    {
                        list.RemoveAt(index);
                    }
                }
            }
            return lit;
        }

        /// <summary>
        /// 概率权重机制，权重越高，概率越高，零权重不会被选择；
        /// </summary>
        public int Select<T>(IList<T> total, Func<T, int> scale)
        {
            // Example with weights 2, 0, 3: the total is 5, so r falls in 0..4. r of 0 or 1 picks
            // index 0, and r of 2 to 4 picks index 2. Index 1 is never chosen because its running
            // total never passes r. A total weight of 0 throws inside Range.
            int totalWeight = 0;
            for (int i = 0; i < total.Count; ++i)
            {
                totalWeight += scale(total[i]);
            }

            int r = Range(0, totalWeight);

            totalWeight = 0;
            for (int i = 0; i < total.Count; ++i)
            {
                totalWeight += scale(total[i]);
                if (totalWeight > r)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// 可重复的概率选择，权重越高，概率越高
        /// </summary>
        public void DuplicateSelect<T>(List<T> result, int count, IList<T> total, Func<T, int> scale)
        {
            int totalWeight = 0;
            for (int i = 0; i < total.Count; ++i)
            {
                totalWeight += scale(total[i]);
            }

            for (int c = 0; c < count; c++)
            {
                int r = Range(0, totalWeight);

                // Same cumulative walk as Select, with the total computed once before all the
                // draws, so picks are independent and may repeat.
                int index = 0;
                for (int i = 0; i < total.Count; ++i)
                {
                    index += scale(total[i]);
                    if (index > r)
                    {
                        result.Add(total[i]);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 无重复的概率选择，权重越高，概率越高
        /// </summary>
        public void NoDuplicateSelect<T>(List<T> result, int count, IList<T> total, Func<T, int> scale)
        {
            // When count covers the whole list, every item is added in its original order without
            // drawing. Otherwise picks come from a copy, and each chosen item is removed so that
            // later draws weigh only what remains.
            if (count >= total.Count)
            {
                for (int i = 0; i < total.Count; i++)
                    result.Add(total[i]);
            }
            else
            {
                List<T> chs = new List<T>(total);
                for (int c = 0; c < count; c++)
                {
                    int i = Select(chs, scale);
                    result.Add(chs[i]);
                    chs.RemoveAt(i);
                }
            }
        }
    }
}
