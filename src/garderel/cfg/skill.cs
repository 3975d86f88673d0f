/*
 * Defines the skill row and its nested parts: trigger, target choice and scope, cooldowns,
 * weighted effects, and cast, flight and hit display data, plus skillDisplay rows with a name and
 * a color. _skiTag is shared with talent and glory, and _display borrows the socket enum from
 * effect. Type works as bit flags whose MASK bit marks passive skills, which isPassive tests.
 */
namespace garderel.cfg
{
    public class _skiTag
    {
        public int lv;
        public int[] disp;
    }

    public class skill
    {
        /// <summary>
        /// PassiveDec and PassiveInc are Dec and Inc with the MASK bit added: 5 is 4|1 and 6 is
        /// 4|2.
        /// </summary>
        public enum Type
        {
            PassiveDec = 5,
            PassiveInc = 6,
            MASK = 4,
            Dec = 1,
            Inc = 2,
        }

        public enum Trigger
        {
            Auto = 0,
            Kill = 1,
            PhysicHit = 2,
            PhysicGetHit = 3,
            CritHit = 4,
            Die = 5,
            Dieing = 6,
            Born = 7,
            HpG = 8,
            HpL = 9,
            HpAccum = 10,
            PhysicTargetChanged = 11,
            Doggle = 12,
            GetBufSpec = 21,
            HitBufSpec = 22,
            Reborn = 23,
        }

        public enum SpecifyType
        {
            Me = 1,
            CurrTarget = 2,
            HateTarget = 3,
            SkillManual = 4,
            Random = 5,
        }

        public enum ScopeType
        {
            Point = 0,
            Circle = 1,
            Rectangle = 2,
            Fan = 3,
            Physic2Ski = 4,
        }

        public class _life
        {
            public int logicMs;
            public int lifeMs;
        }

        public class _hurtFx
        {
            public string fx;
            public int lifeMs;
        }

        public class _trigger
        {
            public Trigger type;
            public int[] value;
        }

        public class _target
        {
            public SpecifyType spec;
            public ScopeType scope;
            public int[] sparam;
        }

        public class _effect
        {
            public int weight; // greater than one
            public int[] toMe;
            public int[] toTarget;
        }

        public class _display
        {
            public string anim;
            public string fx;
            public effect._socket socket;
        }

        public class _fly
        {
            public string fx;
            public int speed;
            public int curve; // 抛物线 & 闪现断点角度
        }

        public class _shake
        {
            public int type;
            public int delayMs;
            public int timeMs;
            public float distance;
            public float intensity;
        }

        public const int Flash = 1;

        [Util.PrimaryKey] public int id;
        public string name;
        public string icon;
        public string model;
        public _skiTag tag;
        public Type type;
        public int attackType;
        public string des;
        public int cmAttackRange;

        public _trigger trigger;
        public _targetType targetType;
        public _target target;
        /// <summary>
        /// commonCD is a single int, while cd is a RangeValue.
        /// </summary>
        public int commonCD;
        public RangeValue cd;
        public bool nomiss; //是否技能不可miss
        public FEFixed.DIMI damageParam;
        public int damageConst;
        public System.Collections.Generic.List<_effect> effects;
        public string[] audio;
        public _display castDisplay;
        public _life castLife;
        public _fly flyDisplay;
        public string hitFx;
        public _life hitLife;
        public _hurtFx hurtFx;
        public float scale;
        public bool camShake;

        /// <summary>
        /// PassiveDec (5) and PassiveInc (6) return true because 5&amp;4 and 6&amp;4 both equal 4;
        /// Dec (1) and Inc (2) give 0 and return false.
        /// </summary>
        public bool isPassive()
        {
            return (type & Type.MASK) != 0;
        }
    }

    // 技能表现表
    public class skillDisplay
    {
        [Util.PrimaryKey] public int id;
        public string name;
        public string color;
    }
}
