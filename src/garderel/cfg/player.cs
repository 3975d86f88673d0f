/*
 * Defines player, level, pool, conversion, matrix and stat-template config rows, plus the obj row
 * for game objects, with nested classes as list or field elements inside a row. obj also packs a
 * choice of star talents into one long: Encode turns an array of chosen talent ids into bits and
 * Decode rebuilds the array. Both index stars by slot, so stars needs an entry for every slot that
 * holds a choice.
 */
namespace garderel.cfg
{
    // 主体不常修改的宏观设置表

    public class _lvExp
    {
        public int lv;
        public int cur;
        public int max;
    }

    public class player
    {
        [Util.PrimaryKey] public int id;
        public int resId;
        public int sex;
    }

    public class playerExp
    {
        /// <summary>
        /// Rows are keyed by level itself rather than by a separate id.
        /// </summary>
        [Util.PrimaryKey] public int lv;
        public int totalExp;
        public string name;
        public _item dp;
    }

    /// <summary>
    /// Pool row with a lcbd int array, onceCost and tenceCost as item pairs, and two drop pairs
    /// each paired with a separate int id.
    /// </summary>
    public class spellPool
    {
        [Util.PrimaryKey] public int id;
        public int[] lcbd;
        public _item onceCost;
        public _item tenceCost;
        public _item lastDrop;
        public int lastDropId;
        public _item drop;
        public int dropId;
    }

    public class tokenConvert
    {
        [Util.PrimaryKey] public int id;
        public _item target;
    }

    public class matrix
    {
        [Util.PrimaryKey] public int id;
        public string name;
        public int[] value;
    }

    public class attrTemplate
    {
        public class _skidef
        {
            public SkillType type;
            public int mId;
            public Display display;
            public int unlock;
        }

        public class _dp
        {
            public int coin;
            public int exp;
            public int breakthrogh;
        }

        public class _lv
        {
            public int id;
            public int physicId;
            public _skidef[] skidefs;
            public int attack;
            public int hp;
            public int shield;
            public int defense;
            public FEFixed.DIMI hitRate;
            public FEFixed.DIMI doggleRate;
            public FEFixed.DIMI critRate;
            public FEFixed.DIMI critValue; //暴击倍率
            public int exp;
            public int buy;
            public int sell;
            public _dp drop;
            public int rebornTime;
        }

        public enum Display
        {
            Hide = 0,
            Show = 1,
            AoYi = 2,
        }

        [Util.PrimaryKey] public int id;
        public string name;
        public int cmSpeed; // 大于0的时覆盖角色行走速度
        [Util.ExcelX2] public System.Collections.Generic.List<_lv> lvs;
        public int[] gobackSkiIds;
    }

    public class obj
    {
        public const int _RAX = 1;
        public const int _HERO = 2;
        public const int _MERCENARY = 3;
        public const int _NPC = 4;
        public const int _TOWER = 5;

        public const int GODRAX = 100;

        public class _fow
        {
            public int shape;
            public int distance;
            public FOWGrade grade;
        }

        public class _ai
        {
            public string move;
            public string logic;
        }

        public class _fiveStar
        {
            public int fs1;
            public int fs2;
            public int fs3;
            public int fs4;
            public int fs5;
        }

        public enum FOWGrade
        {
            Normal = 0,
            Building = 1,
            Bastion = 2,
        }

        public enum DropTo
        {
            ToKiller = 0,
            ToKillerTeam = 1,
        }

        public class _fx
        {
            public string born;
            public string die;
            public string summon;
        }

        public class _star
        {
            public int id;
            public int[] talentIds;
            public _item[] unlock;
            public _item[] replace;
        }

        public class _profIcon
        {
            public string prof;
            public string[] talent;
        }

        [Util.PrimaryKey] public int id;
        public int type; //对象类别
        public int race; //种族
        public Prof prof;
        public int quality;
        public _profIcon profIcon;
        public bool sceneTalent;
        public string name;
        public string des;
        public string des2;
        public int[] skinIds;
        public bool movable;
        public RangeType range;
        public int defenseType;
        public int view;
        public _fow fow;
        public _ai ai;

        /// <summary>
        /// Decode and Encode index stars by talent slot, so a _star's position in this list, not
        /// its id field, decides which slot it serves.
        /// </summary>
        [Util.ExcelX2] public System.Collections.Generic.List<_star> stars;

        public _fx fx;
        public string bindFx;
        public string[] dieAudios;
        public int attrId;

        /// <summary>
        /// Rebuilds twenty talent slots from the packed long. Slots form groups of four that each
        /// use ten bits starting at group*10: the first three slots get three bits each, one per
        /// talentIds choice, and the fourth gets the single last bit, so the twenty slots span bits
        /// 0 to 49.
        /// </summary>
        public int[] Decode(long talent)
        {
            var talents = new int[20];
            for (int i = 0; i < talents.Length; ++i)
            {
                // i1 is the group and i0 the position in it, shifted by one: i=3 gives i1=1 and
                // i0=0, which is why the fourth-slot branch subtracts one from i1*10.
                var i1 = (i + 1) / 4;
                var i0 = (i + 1) % 4;
                if (i0 != 0)
                {
                    // For i=5, i1=1 and i0=2, so k0, k1 and k2 are bits 13, 14 and 15.
                    long k0 = (1L << (i1 * 10 + (i0 - 1) * 3 + 0));
                    long k1 = (1L << (i1 * 10 + (i0 - 1) * 3 + 1));
                    long k2 = (1L << (i1 * 10 + (i0 - 1) * 3 + 2));

                    // If several choice bits are set, the lowest wins; a slot with none stays 0
                    // and stars is not read for it.
                    if ((talent & k0) != 0)
                        talents[i] = stars[i].talentIds[0];
                    else if ((talent & k1) != 0)
                        talents[i] = stars[i].talentIds[1];
                    else if ((talent & k2) != 0)
                        talents[i] = stars[i].talentIds[2];
                }
                else
                {
                    // For i=7, i1=2 gives bit 19, the last bit of the second group; a set bit
                    // always yields talentIds[0].
                    long kz = (1L << (i1 * 10 - 1));
                    if ((talent & kz) != 0)
                        talents[i] = stars[i].talentIds[0];
                }
            }
            return talents;
        }

        /// <summary>
        /// Packs chosen talent ids into the layout Decode reads, with ss indexed by slot. Example:
        /// ss[0] equal to stars[0].talentIds[1] and ss[3] above 0 set bits 1 and 9, giving 514,
        /// which Decode turns back into talentIds[1] and stars[3].talentIds[0].
        /// </summary>
        public long Encode(int[] ss)
        {
            long _talent = 0;
            for (int i = 0; i < ss.Length; ++i)
            {
                // Zero or negative marks an empty slot and sets no bit.
                if (ss[i] <= 0)
                    continue;

                if ((i + 1) % 4 != 0)
                {
                    int i1 = (i + 1) / 4;
                    int i0 = (i + 1) % 4;
                    // k is the position of the chosen id in the slot's talentIds, matching the
                    // order in which Decode tests the three bits.
                    int k = System.Array.IndexOf(stars[i].talentIds, ss[i]);
                    _talent |= ((long) 1 << (i1 * 10 + (i0 - 1) * 3 + k));
                }
                else
                {
                    // Here i1 is one less than Decode's group number, so i1*10+9 lands on the same
                    // bit Decode tests with i1*10-1; only the fact that the slot is filled is
                    // stored, not which id was chosen.
                    var i1 = (i + 1) / 4 - 1;
                    _talent |= ((long) 1 << (i1 * 10 + 9));
                }
            }
            return _talent;
        }
    }
}
