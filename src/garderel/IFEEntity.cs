/*
 * Holds the configured state of a driven object: config rows, combat distances, sizes, skills,
 * talents, glories, attributes and features. Initialize rebuilds all of it from an AttrInfo in a
 * fixed order. It loads config, collects skill definitions, adds the owner's extra attributes and
 * talent effects, then creates the physical attack and skill instances and resets their speeds
 * from the summed base attributes. The owner's extra, glory, spec and root are all read during
 * Initialize.
 */
using System.Collections.Generic;

using garderel.cfg;
using garderel.tab;

namespace garderel
{
    public abstract class IFEEntity
    {
        public FEDriveAIObj owner { get; protected set; }
        public FESkill physic   { get; protected set; } // 物理攻击

        protected FEFixed		m_attackDistance;	// 攻击距离
        protected FEFixed		m_viewDistance;	// 视野距离

        /// <summary>
        /// Copy of the identifiers given to Initialize; a default lv or skin is written back into
        /// it.
        /// </summary>
        AttrInfo				m_info;			// ID/LV
        // 以下都是配置
        protected garderel.cfg.obj	m_objCfg;
        protected garderel.cfg.obj._star	m_stepCfg;
        protected garderel.cfg.attrTemplate		m_templCfg;
        protected garderel.cfg.attrTemplate._lv	m_lvCfg;
        protected garderel.cfg.objRes	m_resCfg;
        protected FEFixed				m_scale;		// 体型因子
        protected FEFixed				m_logicSize;	// 逻辑体型
        protected FEFixed				m_collSize;		// 碰撞体型
        protected AttributeValue		m_baseEntity;

        public FEFixed viewDistance { get { return m_viewDistance; } }
        public FEFixed attackDistance { get { return m_attackDistance; } }

        public GroundFly gfly { get { return m_resCfg.gfly; } }

        public AttrInfo info { get { return m_info; } }
        public int mId { get { return m_info.mId; } }
        public garderel.cfg.obj obj { get { return m_objCfg; } }
        public garderel.cfg.attrTemplate attr { get { return m_templCfg; } }
        public garderel.cfg.attrTemplate._lv alv { get { return m_lvCfg; } }
        public AttributeValue BaseEntity { get { return m_baseEntity; } }
        public FEFixed logicSize { get { return m_logicSize; } }
        /// <summary>
        /// Collision size is zero while the owner has a carrier, which also turns HasColl off.
        /// </summary>
        public FEFixed _collSize { get { return owner.carrier == null ? m_collSize : FEFixed.Zero; } }

        public FEFixed scale { get { return m_scale; } }
        public bool HasColl { get { return _collSize >= RADIUS; } }

        public bool Satisfy(garderel.cfg._targetType targetType)
        {
            return Satisfy(targetType.attackType, targetType.prof, targetType.range);
        }
        /// <summary>
        /// Each mask test asks whether all of the entity's bits lie inside the requested ones. For
        /// example, entity bits 0b01 against requested 0b11 pass, but entity bits 0b11 against
        /// requested 0b01 fail.
        /// </summary>
        public bool Satisfy(GroundFly attackType, Prof prof, RangeType range)
        {
            return ((attackType & gfly) == gfly
                && (prof & obj.prof) == obj.prof
                && (range & obj.range) == obj.range);
        }

        public List<FESkill> skills = new List<FESkill>();
        public List<int> talentIds = new List<int>();
        public List<int> gloryIds = new List<int>();
        public List<EffAttr> attributes = new List<EffAttr>();
        public List<garderel.cfg._effValue> features = new List<garderel.cfg._effValue>();
        internal static readonly FEFixed RADIUS = new FEFixed(1, 10);

        protected IFEEntity(FEDriveAIObj owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The flash is the skill with config id 1. Without such a skill, FlashPrepared reports
        /// false and FlashCast does nothing.
        /// </summary>
        public bool FlashPrepared()
        {
            var ski = skills.Find(it => it.skiCfg.id == 1); // 同id的技能仅存1个实例
            return ski == null ? false : ski.Prepared();
        }
        public void FlashCast()
        {
            var ski = skills.Find(it => it.skiCfg.id == 1); // 同id的技能仅存1个实例
            if(ski != null) ski.Cast();
        }

        public FESkill FindSki(int skiId)
        {
            return skills.Find(it => it.skiCfg.id == skiId);
        }

        public bool PhysicPrepared()
        {
            return this.physic != null && this.physic.Prepared();
        }
        public void PhysicReset(int attackSpeed, FEFixed attackSpeedPercent)
        {
            if(this.physic != null)
            {
                this.physic.Reset(attackSpeed, attackSpeedPercent);
            }
        }

        public void SkillReset(int attackSpeed, FEFixed attackSpeedPercent)
        {
            for(int i = 0; i < skills.Count; ++i)
            {
                skills[i].Reset(attackSpeed, attackSpeedPercent);
            }
        }

        internal void DeltaSkillCd(int subType, int param)
        {
            for(int i = 0; i < skills.Count; ++i)
            {
                int delta = 0;
                // subType 0 shifts every cooldown by param as given. subType 1 scales each skill's
                // own cd by param / FEFixed.DIMI.C, so param equal to C/10 on a cd of 2000 gives
                // 200. Any other subType passes 0 to Delta.
                switch(subType)
                {
                case 0: delta = param; break;                                   // 绝对值
                case 1: delta = skills[i].cd * param / FEFixed.DIMI.C; break;            // 修改%
                }
                skills[i].Delta(delta);
            }
        }

        /// <summary>
        /// Pending skill entry collected before skill instances are built: the id, and whether its
        /// definition was marked AoYi.
        /// </summary>
        class _SKI
        {
            public int skiId;
            public bool aoyi;
        }
        List<_SKI> tmpSkis = new List<_SKI>();

        /// <summary>
        /// Skills are deduplicated by id, while talent and glory ids are appended even when
        /// repeated. A Jiban id is looked up in the owning FEPlayerPlace's jibans and parsed as its
        /// inner definition with aoyi false. An inner Jiban, or a root that is not a place, adds
        /// nothing.
        /// </summary>
        private void ParseSkiDef(SkillType type, int mId, bool aoyi)
        {
            switch(type)
            {
            case SkillType.Skill:
                if(!tmpSkis.Exists(it => it.skiId == mId))
                {
                    tmpSkis.Add(new _SKI { skiId = mId, aoyi = aoyi });
                }
                break;
            case SkillType.Talent:
                talentIds.Add(mId);
                break;
            case SkillType.Glory:
                gloryIds.Add(mId);
                break;
            case SkillType.Jiban:
                var place = owner.root as FEPlayerPlace;
                if(place != null)
                {
                    var jibanInst = place.jibans.Find(it => it.id == mId);
                    if(jibanInst != null && jibanInst.skidef.type != SkillType.Jiban)
                    {
                        ParseSkiDef(jibanInst.skidef.type, jibanInst.skidef.mId, false);
                    }
                }
                break;
            }
        }

        internal void Initialize(AttrInfo attrInfo)
        {
            m_info = attrInfo;
            // A non-positive mId only stores the info and leaves all earlier config, lists and
            // skills as they were.
            if(m_info.mId <= 0) return;
            m_objCfg = CSingleton<garderel.tab.obj>.Inst().Find(m_info.mId);
            m_templCfg = CSingleton<garderel.tab.attrTemplate>.Inst().Find(m_objCfg.attrId);
            // A missing level falls back to the template's first level id, and a missing skin to
            // the object's first skin id; both are written back into m_info.
            if(m_info.lv <= 0) m_info.lv = m_templCfg.lvs[0].id;
            m_lvCfg = m_templCfg.lvs.Find(it => it.id == m_info.lv);
            if(m_info.skin <= 0) m_info.skin = m_objCfg.skinIds[0];
            m_viewDistance = m_objCfg.view;
            m_resCfg = CSingleton<garderel.tab.objRes>.Inst().Find(m_info.skin);
            m_scale = m_resCfg.scale;
            m_collSize = FEFixed.New(m_resCfg.colliSize, 100);
            // Sizes are stored in hundredths, and the logic size is also scaled by the skin's
            // scale; for example, logicSize 150 with scale 2 gives 3.
            m_logicSize = FEFixed.New(m_resCfg.logicSize, 100) * m_scale;
            // Colliders smaller than RADIUS count as none, so HasColl stays false for them.
            if(m_collSize < RADIUS) m_collSize = FEFixed.Zero;
            // skills is not cleared here because its existing instances are reused below.
            talentIds.Clear();
            gloryIds.Clear();
            features.Clear();
            attributes.Clear();
            tmpSkis.Clear();
            for(int i = 0; i < this.m_lvCfg.skidefs.Length; ++i)
            {
                var skidef = m_lvCfg.skidefs[i];
                if(info.lv < skidef.unlock)
                {
                    continue;
                }
                else ParseSkiDef(skidef.type, skidef.mId, skidef.display == garderel.cfg.attrTemplate.Display.AoYi);
            }
            // 物品和英雄附加的
            for(int i = 0; i < owner.extra.attributes.Count; ++i)
            {
                var it = owner.extra.attributes[i];
                attributes.Add(new EffAttr
                {
                    type = it.type, param = it.param, valueType = it.valueType, value = it.value
                });
            }
            for(int i = 0; i < owner.extra.talentIds.Count; ++i)
            {
                talentIds.Add(owner.extra.talentIds[i]);
            }
            for(int i = 0; i < owner.extra.gloryIds.Count; ++i)
            {
                gloryIds.Add(owner.extra.gloryIds[i]);
            }
            for(int i = 0; i < owner.extra.skiIds.Count; ++i)
            {
                ParseSkiDef(SkillType.Skill, owner.extra.skiIds[i], false);
            }
            // 荣耀
            owner.glory.Clear();
            for(int i = 0; i < gloryIds.Count; ++i)
            {
                owner.glory.AddGlory(gloryIds[i]);
            }
            // 天赋影响
            for(int i = 0; i < talentIds.Count; ++i)
            {
                var talentCfg = CSingleton<garderel.tab.talent>.Inst().Find(talentIds[i]);
                for(int j = 0; j < talentCfg.effects.Count; ++j)
                {
                    // Talent effects are folded into attributes and features before the base
                    // attributes are summed below, so they count toward the speeds passed to the
                    // resets.
                    AttrHelper.Add(attributes, features, talentCfg.effects[j]);
                }
            }
            // A new physical attack is created on every Initialize. The attack distance is its
            // distance in hundredths, or zero when there is none.
            this.physic = m_lvCfg.physicId > 0 ? new FESkill(owner, m_lvCfg.physicId, false) : null;
            if(this.physic != null)
            {
                m_attackDistance = FEFixed.New(this.physic.distance, 100);
            }
            else
            {
                m_attackDistance = FEFixed.Zero;
            }
            // Any spec replacement is applied to the id first. Then an old FESkill object with the
            // resulting id is reused instead of being recreated, and skills no longer listed are
            // dropped.
            List<FESkill> skis = new List<FESkill>(this.skills);
            this.skills.Clear();
            for(int i = 0; i < tmpSkis.Count; ++i)
            {
                var skiId = tmpSkis[i].skiId;
                var repl = owner.spec.replaces.Find(it => it.src == skiId);
                if(repl != null) skiId = repl.tgt;
                var ski = skis.Find(it => it.skiCfg.id == skiId);
                if(ski != null)
                {
                    this.skills.Add(ski);
                }
                else
                {
                    this.skills.Add(new FESkill(owner, skiId, tmpSkis[i].aoyi));
                }
            }
            // The summed attributes drive both reset calls, so attack and skill speed reflect the
            // level, the extras and the talents.
            m_baseEntity = AttrHelper.GetAttr(info.mId, info.lv);
            m_baseEntity.Add(this.attributes);
            this.PhysicReset(m_baseEntity._attackSpeed.value, m_baseEntity._attackSpeed.percent);
            this.SkillReset(m_baseEntity._skillSpeed.value, m_baseEntity._skillSpeed.percent);
        }

        /// <summary>
        /// Passes the hp change on to every skill; nothing is stored here.
        /// </summary>
        public void RecordHurt(int deltaHp)
        {
            for(int i = 0; i < skills.Count; ++i)
            {
                skills[i].RecordHp(deltaHp);
            }
        }
    }
}
