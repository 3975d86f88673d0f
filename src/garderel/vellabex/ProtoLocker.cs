/*
 * Maps lock-step protocol ids to their report message types. IsLockStep checks a numeric id and
 * IsLocked checks an object's runtime type, and both scan the same fixed table.
 */
using System;
using Util;

namespace garderel.vellabex
{
    public class ProtoLocker
    {
        /// <summary>
        /// Each entry pairs one protocol id with the exact message type that carries it.
        /// </summary>
        private struct Lockers
        {
            public int pId;
            public Type type;

            public Lockers(int pId, Type type)
            {
                this.pId = pId;
                this.type = type;
            }
        }

        /// <summary>
        /// The table holds eleven entries with distinct ids from 101 to 111, not in id order. Both
        /// lookups scan linearly, so the order does not affect results.
        /// </summary>
        static Lockers[] lockers = new Lockers[]
        {
            new Lockers(101, typeof(GMapRaxPlaceReport)),

            new Lockers(102, typeof(GMapRaxDestroyReport)),

            new Lockers(103, typeof(GMapQuesReplyReport)),

            new Lockers(104, typeof(GMapSkillCastReport)),

            new Lockers(106, typeof(GMapOpenEventReport)),

            new Lockers(107, typeof(GMapCloseEventReport)),

            new Lockers(111, typeof(GMapPvpSurrenderReport)),

            new Lockers(108, typeof(GMapCardRefreshReport)),

            new Lockers(105, typeof(GMapCardFixReport)),

            new Lockers(109, typeof(GMapHeroBuyReport)),

            new Lockers(110, typeof(GMapHeroSkillCastReport)),
        };

        /// <summary>
        /// Returns true only if the id appears in the table. For example, 105 matches and 100 does
        /// not.
        /// </summary>
        public static bool IsLockStep(int pId)
        {
            for (int i = 0; i < lockers.Length; ++i)
            {
                if (lockers[i].pId == pId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches on the exact runtime type, so a derived class of a listed type does not count,
        /// and a null argument throws at GetType.
        /// </summary>
        public static bool IsLocked(object obj)
        {
            Type type = obj.GetType();

            for (int i = 0; i < lockers.Length; ++i)
            {
                if (lockers[i].type == type)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
