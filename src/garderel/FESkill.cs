/*
 * Tracks one skill's cooldown and hp trigger for its owner. The cooldown is stored as the last
 * fire time: a skill is ready once the room clock reaches m_lastFireAt + m_cd. Cast stamps the
 * clock, and Delta moves the stamp back to shorten the wait. Reset recomputes m_cd from the
 * talent-adjusted m_cdMax, and GetPercent is built from the time since the stamp and m_cd.
 */
namespace garderel
{
    using garderel.cfg;

    public class FESkill
    {
        private const int CD_MIN = 200;

        private FEDriveAIObj m_owner;
        private skill m_skiCfg;
        private int m_cdMax;        //永久、随伤害递增
        private int m_cd;                
        private int m_distance;
        private bool m_aoyi;
        private int m_lastFireAt;

        internal int hpAccum;

        #region Public Property
        public FEDriveAIObj owner { get { return m_owner; } }
        public skill skiCfg { get { return m_skiCfg; } }
        public int cd { get { return m_cd; } }    //cd本来用于防内挂，但是被滥用了。现在看，放在子弹数量里更合适
        public int distance { get { return m_distance; } }
        public bool aoyi { get { return m_aoyi; } }
        #endregion

        public FESkill(FEDriveAIObj owner, int skiId, bool aoyi)
        {
            m_owner = owner;
            m_skiCfg = CSingleton<tab.skill>.Inst().Find(skiId);
            m_cdMax = skiCfg.cd.max;
            m_distance = skiCfg.cmAttackRange;

            // Starts partly cooled: the skill is first ready at room time + m_cd - cd.current, so
            // cd.current 0 means a full wait.
            m_lastFireAt = owner.room.timeMs - skiCfg.cd.current;
            m_aoyi = aoyi;

            hpAccum = 0;

            TalentSpec.SKI tsk = owner.spec.skis.Find(it => it.skiId == skiId);
            if (tsk != null)
            {
                // Talent changes add a flat value plus a rounded share of the base. Example: cdMax
                // 5000 with value -500 and percent -0.1 gives 5000 - 500 - 500 = 4000.
                m_cdMax += tsk.cd.value + (m_cdMax * tsk.cd.percent).RoundToInt();
                m_distance += tsk.distance.value + (m_distance * tsk.distance.percent).RoundToInt();
            }

            m_cd = m_cdMax;
        }

        #region Inner Implementation
        internal void Reset(int value, FEFixed percent)
        {
            // Divides the max cooldown by 1 + percent, with the divisor floored at FEFixed.Th2 and
            // the result at least CD_MIN. Example when the divisor is not floored: cdMax 4000,
            // percent 1, value 0 gives 2000.
            FEFixed cclValue = 1 + percent;
            if (cclValue < FEFixed.Th2) cclValue = FEFixed.Th2;

            m_cd = value + (int)(m_cdMax / cclValue);
            if (m_cd < CD_MIN) m_cd = CD_MIN;
        }

        internal void Delta(int deltaMs)
        {
            m_lastFireAt -= deltaMs;
        }

        #endregion

        public FEFixed GetPercent()
        {
            return new FEFixed(owner.room.timeMs - m_lastFireAt, m_cd);
        }

        public void Cast()
        {
            m_lastFireAt = owner.room.timeMs;
        }

        public bool Prepared()
        {
            if (this.skiCfg.isPassive())
            {
                // Passive skills ignore whether the owner is attacking.
                return owner.room.timeMs >= m_lastFireAt + m_cd;
            }
            else
                return !owner.IsAttacking() && owner.room.timeMs >= m_lastFireAt + m_cd;
        }

        internal void RecordHp(int deltaHp)
        {
            hpAccum += deltaHp;
        }
        /// <summary>
        /// Fires when the accumulated hp change reaches base hp * dimi / DIMI.C; it consumes one
        /// threshold and carries the rest. Example: threshold 100 with hpAccum 250 returns true
        /// leaving 150, then true leaving 50, then false.
        /// </summary>
        internal bool HpAccum(int dimi)
        {
            int deldta = owner.main.BaseEntity.hp * dimi / FEFixed.DIMI.C;
            if (hpAccum >= deldta)
            {
                hpAccum -= deldta;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 用于判断技能是否存在。直接使用c#的null测试bool值，在unity里不work。
        /// </summary>
        public static implicit operator bool(FESkill ski) { return ski != null && ski.skiCfg != null; }
    }
}
