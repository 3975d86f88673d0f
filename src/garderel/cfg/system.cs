/*
 * Defines keyed config rows for feature unlocks, object and effect resources, monster spawning,
 * map rules, tasks, activities, weekly and seasonal PvP rewards, summon arrays and score-range
 * awards, each with nested classes for its sub-records. Spawning is layered: a mapWave lists
 * emitters by monsterEmitter id, and each emitter holds tick sequences and weighted pools.
 * activity.FindEntry is the only logic: it resolves an entry id through the activity table and its
 * day lists.
 */
namespace garderel.cfg
{
    public class function
    {
        /// <summary>
        /// Plain int constants; nothing in this class reads them.
        /// </summary>
        public const int Hide = 0;
        public const int Gray = 1;
        public const int None = 2;

        [Util.PrimaryKey] public int id;
        public string name;
        public string icon;
        public string des;
        public _uiOwner uiOwner;
        public int lockType;
        public _unlock[] conds;
        public string unlockDes;

        public class _uiOwner
        {
            public string frame;
            public string path;
        }
    }

    /// <summary>
    /// A keyed resource row: its kind, a GroundFly value, merge data, scale as FEFixed.DIMI, logic
    /// and collision sizes, and lists of texture, animation and sound names.
    /// </summary>
    public class objRes
    {
        [Util.PrimaryKey] public int id;
        public ResType type;
        public GroundFly gfly;
        public _merge merge;
        public string name;
        public FEFixed.DIMI scale;
        public float height; // 发射器绘制底盘指示器用
        public string des;
        public string icon;
        public string picture;
        public string[] texs;
        public string[] anims;
        public string[] sounds;
        public Obj3DShape shape;
        public int logicSize;
        public int colliSize;
        //for bullet
        public string weaponSocket;
        public string gainDes;

        public enum ResType
        {
            Hero = 1,
            Monster = 2,
            Alphabet = 3,
            Weapon = 4,
            Fx = 5,
            UI = 6,
        }

        public class _merge
        {
            public int fragCom;
            public int count;
        }
    }

    public class effectResId
    {
        [Util.PrimaryKey] public int id;
        public string res;
        public int timeMs;
    }

    /// <summary>
    /// Combines timing (durationMs, loop, appearTimeSec), spawn sequences of tick and count,
    /// weighted pools and a RangeValue cap.
    /// </summary>
    public class monsterEmitter
    {
        [Util.PrimaryKey] public int id;
        public string name;
        public int durationMs; // 持续时间 0=不限
        public bool loop; // 循环发射器 只有设置了持续时间才生效
        public _seq[] seqs; // 持续时间0，有设置尖刺的情况下 seqs = round all
        /// <summary>
        /// Each pool entry is the shared _weight pair of id and weight.
        /// </summary>
        public _weight[] pools;
        public int appearTimeSec;
        public RangeValue limit; // 最大数量

        public class _seq
        {
            public int tickMs;
            public int count;
        }
    }

    /// <summary>
    /// A wave row listing emitters in a Util.CVector, a _finish condition and a clear flag.
    /// </summary>
    public class mapWave
    {
        [Util.PrimaryKey] public int id; // mapWaveId
        public string name;
        public Util.CVector<_emitter> norms;
        public _finish cond;
        public bool clear; // 本波次停止刷新时清场

        public class _emitter
        {
            public int id; // monsterEmitter
            public bool rand; // 随机基点
            public int[] splineIds; // 基点路点 if rand == false and count() > 1 仅使用第一个基点
        }
    }

    public class question
    {
        [Util.PrimaryKey] public int id;
        public int[] rate;
    }

    /// <summary>
    /// The largest row here: map setup, robot settings, bastions and startup NPCs placed by an int
    /// coord and a camp, and per-round settings in rounds.
    /// </summary>
    public class map
    {
        [Util.PrimaryKey] public int id; // pvp.platMapId
        public string name;
        public int refresh; // 刷新点刷怪速度
        public int heroArriveTime; // 刷怪点到家的时间
        public int[] heroFreeIds; // 自由英雄
        public _interest interest; // 兴趣点
        public _destroyTower[] destroy; // 清除对方尖刺给予的奖励
        public string res;
        public string enterScenario;
        public string victorScenario;
        public int[] levelIds;
        public _robot robot;
        public _bastion[] bastions;
        public _npc[] startups;
        public int talentId;
        public int win;
        public int lose;
        public int draw;
        public int[] dropShow;
        public string music;
        public string des;

        [Util.ExcelX2] public System.Collections.Generic.List<_round> rounds; // 出怪波次轮换

        public class _mapSize
        {
            public int x;
            public int z;
        }

        public class _population
        {
            public int wait;
            public int active;
        }

        public class _bastion
        {
            public Camp camp;
            public int tower; // multicast
            public int coord;
        }

        public class _npc
        {
            public Obj3DType type;
            public int mId;
            public int coord;
            public Camp camp;
        }

        public class _port
        {
            public string[] entrys;
            public string[] leaves;
        }

        public class _dot
        {
            public int type; // 激光
            public int time;
            public int[] sparam; // level type 
        }

        public class _dotparam
        {
            public int time;
            public int value;
        }

        public class _question
        {
            public int[] rules;
            public int switchValue;
        }

        public class _motivate
        {
            public int id;
            public bool firstOnly;
        }

        public class _replyEff
        {
            public int type; // star=0 old=1
            public int subType; // reply word=1 sentence=2 word-en=3 sentence-en=4, for type0
            public int param;
        }

        public class _interest
        {
            public int x;
            public int y;
            public int limit;
        }

        public class _destroyTower
        {
            public int percent;
            public int coin;
        }

        public class _fix
        {
            public CardType ctype;
            public int param;
        }

        public class _rax
        {
            public int quality;
            public int weight;
        }

        public class _revent
        {
            public int weight;
            public int pool;
        }

        /// <summary>
        /// Each round combines time, coin and bastionLv with fixed card picks, weighted quality
        /// picks and weighted event pools.
        /// </summary>
        public class _round
        {
            public int time;
            public int coin;
            public int bastionLv;
            public _fix[] fixes;
            public _rax[] rands;
            public revent._drop know;
            public _revent[] revent;
        }

        public class _robot
        {
            public int id;
            public int diff;
        }
    }

    /// <summary>
    /// Task rows point to other rows only by int ids such as finishId and nextId; nothing here
    /// checks that those ids exist.
    /// </summary>
    public class task
    {
        public enum _type
        {
            Main = 1,
            Daily = 2,
        }

        [Util.PrimaryKey] public int id;
        public string name;
        public _type type;
        public int mode;
        public _accept accept;
        public string acceptScenario;
        public int finishId;
        public _item[] drops;
        public _link link;
        public int nextId;

        public class _accept
        {
            public int type;
            public int value;
        }
    }

    public class activity
    {
        [Util.PrimaryKey] public int id;
        public string name;
        public string icon;
        public int duration;
        public int nextId;
        /// <summary>
        /// Triples of power, itemId and count, kept beside the nested day list.
        /// </summary>
        public _accum[] _accums;
        [Util.ExcelX2] public System.Collections.Generic.List<_day> _days;

        /// <summary>
        /// Returns the entry whose mId matches, or null. The owning activity is taken as mId /
        /// 1000, so mId 12005 is searched only in activity 12, and an entry stored under another
        /// activity is not found.
        /// </summary>
        public static _entry FindEntry(int mId)
        {
            var act = CSingleton<garderel.tab.activity>.Inst().Find(mId / 1000);
            // Days are scanned in list order and the first match wins, so a duplicate mId in a
            // later day is never returned.
            for (int i = 0; i < act._days.Count; ++i)
            {
                var day = act._days[i];
                var entry = day.entries.Find(it => it.mId == mId);
                if (entry != null)
                    return entry;
            }
            // Null also results when no day holds the id.
            return null;
        }

        public class _accum
        {
            public int power;
            public int itemId;
            public int count;
        }

        public class _entry
        {
            public int mId;
            public string name;
            public int condId;
            public _item[] drops;
            public _link link;
            public string des;
        }

        public class _day
        {
            public int id;

            [Util.ExcelX2] public System.Collections.Generic.List<_entry> entries;
        }
    }

    /// <summary>
    /// Nests a list of entries, each with its own mId, condition id and exp, plus one big award
    /// that has a score.
    /// </summary>
    public class pvpWeek
    {
        [Util.PrimaryKey] public int id;
        public _bigAward big;

        [Util.ExcelX2] public System.Collections.Generic.List<_entry> entries;

        public class _entry
        {
            public int mId;
            public int condId;
            public int exp;
            public string des;
        }

        public class _bigAward
        {
            public int score;
            public int mId;
            public int count;
        }
    }

    public class pvpSeason
    {
        [Util.PrimaryKey] public int id;
        public string name;
        /// <summary>
        /// The season start is kept as text together with a day count, not as a date type.
        /// </summary>
        public string dateBegin;
        public int days;
        public _senior[] seniors;
        public _lvExp lvExp;
        public _item[] display;

        [Util.ExcelX2] public System.Collections.Generic.List<_lv> lvs;

        public class _lv
        {
            public int idx;
            public string name;
            public string step;
            public int avatarFramework;
            public _icon icon;
            public _item[] senior;
            public _item[] norm;
        }

        public class _senior
        {
            public int id;
            public int count;
            public int giveLv;
        }

        public class _lvExp
        {
            public int costId;
            public int costCount;
            public int expId;
            public int expNeed;
            public int expLimit;
        }
    }

    /// <summary>
    /// Rows give a DIMI rate, _finish conditions, summons each with a type, an id and a spline id,
    /// and a lifetime in seconds.
    /// </summary>
    public class array
    {
        [Util.PrimaryKey] public int id;
        public string des;
        public FEFixed.DIMI rate;
        public _finish[] conds;
        public _summon[] emits;
        public int lifeSec;

        public class _summon
        {
            public int type;
            public int id;
            public int splineId;
        }
    }

    public class fightEvaluate
    {
        [Util.PrimaryKey] public int id;

        /// <summary>
        /// Each award level has a name and a RangeValue score.
        /// </summary>
        [Util.ExcelX2] public System.Collections.Generic.List<_lv> awards;

        public class _lv
        {
            public string name;
            public RangeValue score;
        }
    }
}
