/*
 * Drives one AI-controlled battle unit in a lockstep room: its camp, attribute data, buff-derived
 * state flags, position or carrier, targets, skills, and death and reborn lifecycle. Initialize
 * resets every field, builds the data from the main entity, allocates the behavior tree and path,
 * and starts the script. After that, OnLockStepUpdate runs each tick: it updates buffs and
 * glories, expires soul chains, fires Auto passives, steps the behavior tree and counts down
 * lifetime. Combat runs from ToEveryTarget through Attacked and ObjAttacked into DeltaHp or
 * DeltaShield, and death goes through DieBefore and DieAfter. Recaculate rebuilds state, talents
 * and data from the buffs, and several methods share the scratch list m_tmps, clearing it at the
 * start of each use.
 */
using System;
using System.Collections.Generic;
using Util;
using garderel.cfg;
using garderel.simulate;
using Trigger = garderel.cfg.skill.Trigger;

namespace garderel
{
    // 被驱动的单位
    // 有自己的 ai、目标、寻路等
    public abstract class FEDriveAIObj : IAttacker
    {
        #region 常量,变量,构造/析构
        // 阵营
        private Camp m_camp;
        /// <summary>
        /// Camp reported by the camp property while the Chaos flag is set; Initialize sets it to
        /// the real camp and Recaculate overwrites it with the chaosCamp from the buff result.
        /// </summary>
        private Camp m_chaosCamp;
        
        // 属性
        protected AttrInfo m_attr;
        // 主人
        protected IFEPlayer m_root;
        // 谁召唤出来的
        protected EntityId m_owner;
        // 拥有者一死亡，我也死亡
        protected bool m_dieWithOwner;
        // 生命周期，=-1时为长期存在 !< 生命时间
        protected int m_lifeMs;
        // !< 出生时间
        protected int m_bornAtMs;
        // ai行为树
        protected BehaviorTree.INode m_bnode;
        // 脚本
        protected IAIInterface m_script;
        // 寻路
        protected MovePath m_path;
        
        // !< 战斗中 
        protected bool m_fight;
        // !< 战斗对象
        protected EntityId m_phyTargetId;
        // 主动技能
        protected FESkill m_ski;
        // !< 技能目标
        protected EntityId m_skiTargetId;

        // 仇恨对象
        protected EntityId m_hate;

        /// <summary>
        /// Movement goal picked by HasTargetPos; it is dropped on arrival or while riding a
        /// carrier, and while it is set the physical target is emptied.
        /// </summary>
        protected bool m_hasTargetPos;
        protected FEVector2D m_targetPos;
        // Buffs/士气
        protected PlayerState m_state;
        // 坐骑
        protected FEDriveAIObj m_carrier;
        // 位置
        FEVector2D m_position;
        // 局部朝向
        internal FEVector2D direction;

        /// <summary>
        /// Buff container bound to this unit in the constructor; Recaculate derives m_state,
        /// m_rebornValue, m_chaosCamp, the morph and the talent spec from it.
        /// </summary>
        protected Buffs m_buff;

        /// <summary>
        /// Created once in the constructor and initialized again on every Initialize; SetPosition
        /// pushes neighbors through it and the moveType setter notifies it.
        /// </summary>
        protected PathFinder m_finder;
        // 重生时恢复的血量万分比
        protected int m_rebornValue;
        /// <summary>
        /// Replaced with a fresh GuidePos on every Initialize.
        /// </summary>
        internal GuidePos guide;

        /// <summary>
        /// Called from OnLockStepUpdate when the lifetime runs out or DeadNow is set and the Reborn
        /// flag is absent; a derived type removes the unit there.
        /// </summary>
        protected abstract void ClearMe();

        public IFEPlayer root {
            get { return m_root; }
        }
        public EntityId owner {
            get { return m_owner; }
        }
        /// <summary>
        /// Read from main and not from the morph, so a morphed unit still reports its base config
        /// id here.
        /// </summary>
        public override int mId {
            get { return m_main.mId; }
        }
        public Data data {
            get { return m_data; }
        }
        public PlayerState state {
            get { return m_state; }
        }
        public Buffs buff {
            get { return m_buff; }
        }

        /// <summary>
        /// Assigned by FF, IsEnemyTowerPhysicReachable, Jeer and FlashInto; HasTargetPos writes the
        /// field directly and bypasses this setter.
        /// </summary>
        public EntityId targetId {
            get { return m_phyTargetId; }
            private set
            {
                // PhysicTargetChanged passives fire only when the id really changes, so
                // reassigning the same target each tick triggers nothing.
                if (m_phyTargetId != value)
                {
                    m_phyTargetId = value;
                    // 目标改变
                    TriggerPassive(Trigger.PhysicTargetChanged);
                }
            }
        }
        // 光环/战旗
        // 和状态保持一致与同步，需要定期清理
        protected Glories m_glories;
        /// <summary>
        /// Rebuilt alongside the buffs; Glories.Update runs every tick and Clear runs on both
        /// Initialize and UnInitialize.
        /// </summary>
        public Glories glory
        {
            get { return m_glories; }
        }

        // 属性/天赋/技能/主类型
        internal TalentSpec spec;
        

        /// <summary>
        /// Converted from the main base entity in Initialize and recomputed by Recaculate; damage,
        /// hp and shield math all read and write it.
        /// </summary>
        protected Data m_data;
        // 外貌(主类型/变身)
        protected FEMain m_main;
        public FEMain main
        {
            get { return m_main; }
        }
        protected FEMorph m_morph;
        public FEMorph morph
        {
            get { return m_morph; }
        }
        public IFEEntity entity {
            // The morph wins whenever its mId is positive, so skills, the physic skill, sizes and
            // distances are all read from the morph while it is active and from main otherwise.
            get { return m_morph.mId > 0 ? (IFEEntity)m_morph : main;}
        }

        // 剧本
        public IAIInterface ai
        {
            get { return m_script; }
        }
        // 寻路类型
        public PathType pathType
        {
            get { return m_path.type; }
        }
        public MovePath path
        {
            get { return m_path; }
        }
        // 战斗中
        public bool InFight
        {
            get { return m_fight; }
        }
        public FEVector2D targetPos
        {
            get { return m_targetPos; }
        }
        // 额外数据
        FEExtra m_extra = new FEExtra();
        public FEExtra extra {
            get { return m_extra; }
        }
        // lifeTime
        public int lifeTimeMs {
            get { return m_lifeMs; }
        }
        // !< return 生成的时间
        public int bornTimeMs {
            get { return m_bornAtMs; }
        }
        /// <summary>
        /// cmSpeed is in hundredths: a cmSpeed of 250 gives a speed of 2.5 units per second, which
        /// HasTargetPos scales by the lockstep interval.
        /// </summary>
        public FEFixed speed {
            get {
                return FEFixed.New(m_data.cmSpeed, 100);
            }
        }
        public override int atk {
            get { return m_data.attack; }
        }
        // 是否死亡
        public bool die {
            // Tests only the Dead flag; DeltaHp sets it when hp reaches zero, and SetAttr and
            // Swallow set it as well.
            get { return AnyExist(PlayerState.Dead); }
        }

        protected PathDef m_pathDef = new PathDef();
        protected List<FEDriveAIObj> m_tmps = new List<FEDriveAIObj>();
        public PathFinder finder {
            get { return m_finder; }
        }

        // 我的坐骑(骑手/吃货解救者)
        public FEDriveAIObj carrier {
            get { return m_carrier; }
        }
        public override Camp camp
        {
            // While Chaos is set, every camp comparison in targeting, hate and Jeer uses the
            // buff-assigned camp; __camp always returns the real one.
            get { return AnyExist(PlayerState.Chaos) ? m_chaosCamp : m_camp; }
        }
        public override Camp __camp
        {
            get { return m_camp; }
        }
        #endregion
        
        #region 属性/状态
        public AttrInfo attr {
            get { return m_attr; }
        }
        /// <summary>
        /// Reads the converted data, so buff effects applied by Recaculate are included.
        /// </summary>
        public FEFixed GetAttr(EffectType attr) { return m_data.GetAttr(attr); }
        /// <summary>
        /// If the write leaves current hp at or below zero, the state is replaced wholesale by Dead.
        /// All other flags are dropped, including Reborn.
        /// </summary>
        public void SetAttr(EffectType attr, FEFixed value) {
            m_data.SetAttr(attr, value);
            if (m_data.hp.current <= 0) {
                m_state = PlayerState.Dead;
            }
            // The Die notice is chosen whenever the state after the write equals exactly Dead; any
            // other state sends a plain Update.
            ClientNotify.obj.Fire(this, state == PlayerState.Dead ? ClientDisplay.Die : ClientDisplay.Update);
        }
        public bool AllExist(PlayerState state) {
            // True only when every bit of the mask is set: with Dead|Freeze, a unit that is only
            // Dead gives false.
            return (m_state & state) == state;
        }
        public bool AllNotExist(PlayerState state) {
            // True when none of the mask bits is set; callers use it for "alive" (Dead) and
            // "visible" (Sneak|Unreal) tests.
            return (m_state & state) == 0;
        }
        public bool AnyExist(PlayerState state) {
            // True when at least one mask bit is set; with Dead|Freeze, a unit that is only Frozen
            // gives true.
            return (m_state & state) != 0;
        }
        public static bool Check(PlayerState now, PlayerState old, PlayerState check) {
            // Compares only the masked bits of two snapshots, so it reports that a flag was gained
            // or lost; Recaculate uses it to detect a Fear change.
            return (now & check) != (old & check);
        }
        #endregion

        // 运动状态
        public enum MoveType { Stop,Move,Rest, }
        public MoveType moveType {
            get { return m_moveType; }
            set {
                m_moveType = value;
                // Both notices are sent on every assignment, even when the value is unchanged.
                finder.NotifyMove();
                ClientNotify.obj.Fire(this,
                    moveType == MoveType.Move ? ClientDisplay.ObjMoving : ClientDisplay.ObjStand);
            }
        }
        /// <summary>
        /// Reset to Stop on every Initialize without going through the setter, so no notice is sent
        /// then.
        /// </summary>
        protected MoveType m_moveType;
        
        #region 寻路
        // 判断是否站住了
        public bool IsWait() {
            // Standing still is decided by the path finder, not by moveType.
            return finder.IsWait();
        }
        public void SetTargetPos(FEVector2D targetPos) {
            // Delegates to the path finder; Nav falls back to this when no multi-point path is
            // found.
            finder.SetTargetPos(targetPos);
        }
        #endregion

        #region 位置/方向/移动
        // 所在位置 影响寻路
        /// <summary>
        /// 获取当前世界坐标
        /// </summary>
        public override FEVector2D GetPosition() {
            // Recurses through the carrier, so a rider reports its mount's position while its own
            // m_position stays unchanged until it is placed again.
            return m_carrier == null ? m_position : m_carrier.GetPosition();
        }
        // 设置当前世界坐标
        public void SetPosition(FEVector2D pos) {
            // Placement always ends riding and then lets the path finder push overlapping
            // neighbors away; finder must be initialized first, which is why Initialize calls
            // finder.Initialize before SetPosition.
            SetPositionNoPush(pos);
            finder.PushNeighbor();
        }
        internal void SetPositionNoPush(FEVector2D pos)
        {
            // Clearing the carrier here means any direct placement dismounts the unit.
            m_carrier = null;
            m_position = pos;
        }
        /// <summary>
        /// Writes the stored coordinates only: unlike the vector overload it keeps the carrier and
        /// does not push neighbors, and the z argument is stored into the 2D y.
        /// </summary>
        public void SetPosition(FEFixed x, FEFixed z) {
            m_position.x = x;
            m_position.y = z;
        }
        // 设置当前朝向
        public void SetDirection(FEFixed yRot) {
            // Rotates the 3D right axis about Y by yRot, then keeps its x and z as the 2D facing,
            // so a yRot of zero faces along the right axis.
            var quat = FEQuaternion.Euler(0, yRot, 0);

            FEVector3D v = quat * FEVector3D.right;
            direction.x = v.x;
            direction.y = v.z;
        }
        internal void SetDirection(FEVector2D dir)
        {
            // Normalized, so a zero vector is not expected here; A checks AboutZero before calling
            // it.
            direction = dir.normalized;
        }
        /// <summary>
        /// 获取自身正面朝向
        /// </summary>
        public override FEVector2D GetDirection() {
            return direction;
        }
        #endregion

        #region 坐骑/载体
        // 显示相关

        // -> 骑手
        internal void _SetCarrier(FEDriveAIObj carrier) {
            // The client is told before the field changes; passing null dismounts, which is how
            // Unmount works.
            ClientNotify.carrier.Fire(this, carrier);
            m_carrier = carrier;
        }
        // 当前主人
        public override IFEPlayer GetDropOwner() {
            // Drops go to the root player, which Initialize inherits through summoners.
            return m_root;
        }
        public override bool IsPhysic(skill skiCfg) {
            // True only when the config is the current entity's physic skill; CastToTargets uses
            // this to mark a delayed result as physical.
            var phy = entity.physic;
            return phy != null && phy.skiCfg == skiCfg;
        }
        public override IList<attrTemplate._skidef> GetExtraSkiDefs() {
            // Filled by SummonAttrAppend talents in BuffTalent; Initialize of a summoned unit
            // reads this list from its owner into its extra ids.
            return spec.skidefs;
        }
        #endregion

        // 伤害挡着急抵挡伤害已经生效的buffer效果 被减免伤害时 也会触发
        private FEFixed DamageBlock(FEFixed damage) {
            // Each block rolls on its own chance in list order and reduces the remaining damage:
            // 100 with percent 0.2 and value 10 becomes 70, and the next block works on 70.
            for (int i = 0; i < m_data.damageBlocks.Count; ++i) {
                AttributeValue._Blocks e = m_data.damageBlocks[i];
                if (room.rand.Range01() < e.rate) {
                    damage -= damage*e.vp.percent + e.vp.value;
                    // Once the damage reaches zero the remaining blocks are not rolled.
                    if (damage <= 0) {
                        return FEFixed.Zero;
                    }
                }
            }
            return damage;
        }
        // 最终伤害减免
        private static FEFixed FinalReduce(FEFixed damage, List<AttributeValue._FinalReduce> frs, FEDriveAIObj obj) {
            // Damage is reduced by every entry whose masks contain all of obj's ground/fly,
            // profession and range bits; for example, an entry whose range mask covers both melee
            // and ranged matches either kind.
            for (int i = 0; i < frs.Count; ++i) {
                var fr = frs[i];
                if (( fr.attackType & obj.entity.gfly ) == obj.entity.gfly &&//地面飞行
                    (fr.prof & obj.entity.obj.prof) == obj.entity.obj.prof &&//满足职业
                    (fr.range & obj.entity.obj.range) == obj.entity.obj.range)//近战/远程
                {
                    // Reductions stack in order on what is left, like DamageBlock, and stop at
                    // zero.
                    damage -= damage*fr.vp.percent + fr.vp.value;
                    if (damage <= 0) {
                        return FEFixed.Zero;
                    }
                }
            }
            return damage;
        }

        /// <summary>
        /// Splashes to up to sparam[2] valid targets other than this unit within sparam[1]
        /// hundredths of this unit, in room list order, not by distance.
        /// </summary>
        internal void Besputter(IAttacker caster, effect effect, int damage) {
            FEFixed d = FEFixed.New(effect.value.sparam[1], 100); // 范围
            int number = effect.value.sparam[2]; // 最大数量
            var itr = room.objs.First;
            FEVector2D p = GetPosition();
            // The room list is walked in its own order, so which targets are hit when more than
            // sparam[2] are in range depends on that order.
            while (itr!=null && number>0) {
                FEDriveAIObj me = itr.Value;
                itr = itr.Next;
                if (me!=this && IAttacker.ValidAttack(effect.targetType,skill.Type.Dec, caster, me) &&
                    (p-me.GetPosition()).sqrMagnitude<d*d) {
                    number--;
                    int splash = effect.value.sparam[0];
                    // subType 0 deals sparam[0] flat; any other subType deals
                    // damage*sparam[0]/FEFixed.DIMI.C, a share of the hit that caused the splash.
                    // Both go through DeltaHp without an attack type.
                    if(effect.value.subType==0) me.DeltaHp(-splash, caster, 0, false);
                    else me.DeltaHp(-damage*splash/FEFixed.DIMI.C, caster, 0, false);
                }
            }
        }

        internal void Lightening(IAttacker caster, effect eff) {
            m_tmps.Clear();
            // Collects up to sparam.Length-2 chain targets starting from this unit; with a sparam
            // of length 5 that gives up to three targets.
            room.FindChainEIds(skill.Type.Dec, m_tmps, caster, this, eff, eff.value.sparam.Length - 2);
            if(ClientNotify.onSkillCast!=null)
                ClientNotify.onSkillCast.ChainHit(eff, m_tmps.ConvertAll(it => it.eId));
            int[] sparam = new int[1];
            for (int i = 0; i < m_tmps.Count; ++i) {
                // The i-th chain target gets the single buff sparam[i+1], so each hop of the chain
                // can apply a different buff.
                sparam[0] = eff.value.sparam[i + 1];
                m_tmps[i].buff.ToTarget(sparam, caster, null, 0, 0);
            }
        }

        //灵魂链接_链接时间_结束时解除百分比_============Buff1_Buff1的增加类型(普通0增强1减弱-1)_Buff2......
        internal void Chain(IAttacker caster, effect eff, int soulchain) {
            m_tmps.Clear();
            int time = eff.value.sparam[1];
            int cancel = eff.value.sparam[2];
            int disp = eff.value.sparam[3];
            room.FindChainEIds(skill.Type.Dec, m_tmps, caster, this, eff, disp);
            if (ClientNotify.onSkillCast != null)
                ClientNotify.onSkillCast.ChainHit(eff, m_tmps.ConvertAll(it => it.eId));
            // The buff list is everything after the four header values; a sparam of length 8
            // yields four entries.
            int[] sparam = new int[eff.value.sparam.Length-4];
            for (int i = 0; i < sparam.Length; ++i) {
                sparam[i] = eff.value.sparam[4 + i];
            }
            for (int i = 0; i < m_tmps.Count; ++i) {
                // Each linked unit gets its own unique buff id, so ChainValue.Clear can remove
                // exactly the buff this link added.
                int id = room.IncThenGetUniqueId();
                // All units linked by one cast share the soulchain value as guid; SoulChain groups
                // them by it.
                m_tmps[i].m_chainValue.guid = soulchain;
                m_tmps[i].m_chainValue.endAtMs = room.timeMs + time;
                m_tmps[i].m_chainValue.cancel = cancel;
                m_tmps[i].m_chainValue.bguid = id;
                m_tmps[i].buff.ToTarget(sparam, caster, null, 0, id);
            }
        }

        /// <summary>
        /// Per-unit soul-chain link: the group id, the expiry time, the hp level that cuts it, and
        /// the buff id to remove when it ends.
        /// </summary>
        protected struct ChainValue {
            public int guid;
            public int endAtMs;
            public int cancel;
            public int bguid;

            public void Clear(FEDriveAIObj owner) {
                // A zero guid means no link, so Clear does nothing on unlinked units; this is what
                // lets OnLockStepUpdate call it every tick.
                if (guid > 0) {
                    guid = 0;
                    owner.m_buff.TryRmv(bguid);
                    bguid = 0;
                }
            }
        }
        protected ChainValue m_chainValue;
        /// <summary>
        /// Counts the other living units in the same chain group and splits the damage evenly
        /// across them and this unit: 90 damage with two partners gives 30 each.
        /// </summary>
        private int SoulChain(IAttacker caster, int finalDamage) {
            if (m_chainValue.guid > 0) {
                m_tmps.Clear();
                var itr = room.objs.First;
                while (itr != null) {
                    if (itr.Value != this && itr.Value.m_chainValue.guid == m_chainValue.guid && itr.Value.AllNotExist(PlayerState.Dead)) {
                        m_tmps.Add(itr.Value);
                    }
                    itr = itr.Next;
                }
                finalDamage /= ( m_tmps.Count + 1 );
                // Integer division can round a small hit to zero, so each share is at least 1.
                if (finalDamage <= 0) finalDamage = 1;
                for (int i = 0; i < m_tmps.Count; ++i) {
                    if (m_tmps[i] != this) {
                        // Partners take their share through DeltaHp directly, not through
                        // Attacked, so it is not split again and skips dodge, shields and passives
                        // tied to attacks.
                        m_tmps[i].DeltaHp(-finalDamage, caster, 0, false);
                    }
                }
            }
            // Returns this unit's own share, and the caller applies it to the shield or hp.
            return finalDamage;
        }
        // 生命汲取
        // LifeCut_百分比
        internal void LifeCut(IAttacker caster, effect effect) {
            int percent = effect.value.sparam[0];
            // The drain is sparam[0] scaled by FEFixed.DIMI.C applied to this unit's maximum hp,
            // not its current hp.
            int damage = (m_data.hp.max*percent)/FEFixed.DIMI.C;
            DeltaHp(-damage, caster, 0, false);
            var src = caster as FEDriveAIObj;
            if(src!=null) {
                // The caster is healed by the computed amount whatever this unit actually lost,
                // and only when the caster is a driven unit.
                src.DeltaHp(damage, caster, 0, false);
            }
        }

        internal void Jeer(effect effect) {
            FEVector2D p = GetPosition(); 
            // sparam[0] is a radius in hundredths, squared and divided by 10000, which equals
            // (sparam[0]/100)^2 in world units.
            FEFixed r0 = FEFixed.New(effect.value.sparam[0]*effect.value.sparam[0], 10000);
            var itr = room.objs.First;
            while (itr != null) {
                FEDriveAIObj me = itr.Value;
                itr = itr.Next;
                // Validity is checked with this unit's own physic skill, so the taunt reaches only
                // units that skill may attack.
                if (me.camp!=camp && IAttacker.ValidAttack(entity.physic.skiCfg, me, this) && (me.GetPosition()-p).sqrMagnitude<r0) {
                    // Goes through the targetId setter, so each taunted unit fires its
                    // PhysicTargetChanged passives.
                    me.targetId = eId;
                }
            }
        }

        internal void Pull(FEDriveAIObj caster, effect effect) {
            // 牵引
            FEDriveAIObj p = null;
            FEVector2D r = FEVector2D.zero;
            FEVector2D aim = FEVector2D.zero;
            switch (effect.value.subType) {
                case 0: { // 施法者牵引
                        // subType 0 pulls this unit to a point in front of the caster.
                        r = caster.GetPosition();
                        aim = caster.GetDirection();
                        p = this;
                        break;
                    }
                case 1: { // 目标牵引施法者
                        // subType 1 pulls the caster to a point in front of this unit.
                        r = GetPosition();
                        aim = GetDirection();
                        p = caster;
                        break;
                    }
            }
            // The landing point is the random Range(20,80) value taken in hundredths plus both
            // units' collision sizes, measured along the chosen facing.
            r = r + aim*( FEFixed.New(room.rand.Range(20,80), 100) + caster.entity._collSize + entity._collSize );
            if (ClientNotify.onSkillCast != null)
                ClientNotify.onSkillCast.PullBegin(caster.eId, p.eId, r, effect);
            // 20161123 牵引跳转位置一般不进行碰撞检测 假装是能跳转 策划需求
            p.AddDelayProc(effect.value.sparam[0], new PullCall(caster.eId, r));
        }
        /// <summary>
        /// Delayed end of a pull: it holds the caster id and the destination computed at cast time.
        /// </summary>
        private class PullCall : IDelayCall
        {
            private EntityId casterId;
            private FEVector2D p;

            public PullCall(EntityId casterId, FEVector2D p)
            {
                this.casterId = casterId;
                this.p = p;
            }

            /// <summary>
            /// SetPosition also dismounts the unit and pushes neighbors before the PullEnd notice.
            /// </summary>
            public void Call(IAttacker owner) {
                ( (FEDriveAIObj)owner ).SetPosition(p);
                if (ClientNotify.onSkillCast != null)
                    ClientNotify.onSkillCast.PullEnd(casterId, owner.eId);
            }
        }

        /// <summary>
        /// Buffs are cleared first so nothing left from them can restore a state later.
        /// </summary>
        internal void Swallow(FEDriveAIObj caster, effect effect) {
            // 被吞噬 死亡
            buff.Clear();
            // Swallowing replaces all state with DeadNow|Dead. Any Reborn flag is dropped, so the
            // lifetime check clears the unit instead of reviving it.
            m_state = PlayerState.DeadNow | PlayerState.Dead;
            
            // DieAfter may be overridden; its lifetime value is then forced to zero, so the next
            // OnLockStepUpdate takes the DeadNow branch and calls ClearMe.
            DieAfter(caster);
            m_lifeMs = 0;
        }
        // 掠夺 从我目前的主人那里掠夺
        internal void Robbery(effect effect) {
            // Gives sparam[0] to this unit's root player; units without a root grant nothing.
            var belong = GetDropOwner();
            if (belong != null)
            {
                belong.DropToMe(effect.value.sparam[0], 0);
            }
        }
        /// <summary>
        /// Does nothing at this level; effect handling for it lives in derived types.
        /// </summary>
        internal virtual void Rush(effect effect)
        {
           
        }
        /// <summary>
        /// Does nothing at this level.
        /// </summary>
        internal virtual void Back2City(effect effect)
        {
        }

        #region 合体技能/人兽结合/伙伴
        // 物理技能死亡后 额外释放技能或者主动技能
        // obj.fight.buff.PhysicKillExplode_技能id_技能id
        internal void PhysicKillExplode(FEDriveAIObj caster,effect effect) {
            // 在这之前还活着
            ObjAttacked(caster, CSingleton<tab.skill>.Inst().Find(effect.value.sparam[0]), 
                true, -1, null,-1);
            // The first skill is resolved as a physical hit with no effect index, so no buff is
            // applied; death afterwards is read from the Dead flag.
            if(AnyExist(PlayerState.Dead)) {
                // The follow-up is cast with a null FESkill, so no skill cooldown is consumed for
                // it.
                caster.ActuallyCast(null, CSingleton<tab.skill>.Inst().Find(effect.value.sparam[1]));
            }
        }
        #endregion

        #region 被攻击
        // return 技能增幅伤害
        private int GetSkiDamageConst(skill skiCfg) {
            // Looks up per-skill talent bonuses that BuffTalent filled from SkillDamageConst
            // effects.
            TalentSpec.SKI ski = spec.skis.Find(it => it.skiId == skiCfg.id);
            if(ski!=null) {
                // Base constant plus flat bonus plus rounded percent of the base: 100 with value
                // 20 and percent 0.5 gives 100+20+50=170.
                return skiCfg.damageConst + ski.damage.value + ((FEFixed) skiCfg.damageConst*ski.damage.percent).RoundToInt();
            }
            return skiCfg.damageConst;
        }
        /// <summary>
        /// Defense weight of 0.06 used in ObjAttacked's diminishing reduction.
        /// </summary>
        static readonly FEFixed DefenseCorrect = new FEFixed(6, 100);
        // 攻击穿甲
        private int GetDefensePenetrate(int defense) {
            // Called on the caster with the target's defense: 200 defense with value 10 and
            // percent 0.25 drops by 10+50 to 140.
            var vp = spec.defensePenetrate;
            int inc = vp.value + ((FEFixed)defense * vp.percent).CeilToInt();
            defense -= inc;
            // Defense never drops below zero, which leaves the reduction factor at 1.
            if (defense < 0) defense = 0;
            return defense;
        }
        public void Attacked( FEDriveAIObj caster, skill skillCfg,
            bool isPhysic, int effIndex, IDelayCall skiImpl, int chain) {
            // Invalid pairings return before hate or any roll, so they leave no trace.
            if (!IAttacker.ValidAttack(skillCfg, caster, this))
                return;
            // Hate is recorded before the miss rolls, so even a missed attack from another camp
            // draws hate.
            if (caster.camp!=camp) {
                // 仇恨对象
                m_hate = caster.eId;
            }
            // Skills marked nomiss skip both rolls. Otherwise the attack misses on a failed
            // hit-rate roll or on a successful dodge roll, and only the Doggle trigger
            // fires.
            if (!skillCfg.nomiss && 
                ( room.rand.Range01() >= caster.m_data.hitRate || room.rand.Range01() < m_data.doggle )) {
                // 闪避
                if (ClientNotify.onSkillCast != null) ClientNotify.onSkillCast.GetHurt(caster.eId, eId, 
                        AttackResultType.Miss, 0);
                // Only the defender's Doggle passives fire on a miss; nothing fires on the caster.
                TriggerPassive(Trigger.Doggle);
            } else
                ObjAttacked(caster, skillCfg, isPhysic, effIndex, skiImpl, chain);
        }
        
        /// <summary>
        /// Damage pipeline: crit roll, attack times skill factor, crit multiplier, weak-point
        /// bonus, defense, type matrix, final reductions, blocks, skill constant, then soul chain,
        /// shield or hp, and lifesteal with reflect.
        /// </summary>
        private void ObjAttacked( FEDriveAIObj caster, skill skillCfg,
            bool isPhysic, int effIndex, IDelayCall skiImpl, int chain)
        {
            // 暴击
            bool crit = room.rand.Range01() < caster.data.critRate - m_data.critRateResist;
            
            int attackValue = caster.m_data.attack;
            // 总伤害
            FEFixed damage = attackValue * (FEFixed)skillCfg.damageParam;
            
            // 暴击
            if (crit)
            {
                // The multiplier is the caster's critValue minus this unit's resist, so a high
                // resist can even shrink a crit.
                damage *= caster.data.critValue - m_data.critValueResist;
            }
            // 物理技能，弱点攻击
            if (isPhysic)
            {
                // Applied only to physical hits, using the caster's weak-attack talents against
                // this unit's hp ratio.
                damage = caster.PhysicWeakStrength(damage, this);
            }
            // 防御穿透
            int penetrateDefense = caster.GetDefensePenetrate(m_data.defense);
            // 防御减免
            damage *= 1 - (FEFixed)penetrateDefense * DefenseCorrect / ((FEFixed)penetrateDefense * DefenseCorrect + FEFixed.One);
            matrix matrix = CSingleton<tab.matrix>.Inst().Find(skillCfg.attackType);
            // The matrix row is picked by the skill's attack type and the column by this unit's
            // defense type minus one; 150 there means 1.5x.
            damage *= new FEFixed(matrix.value[entity.obj.defenseType - 1], 100);
            damage = FinalReduce(damage, m_data.finalReduceAsCaster, caster);
            // The first pass uses this unit's finalReduceAsCaster list checked against the
            // caster's traits, the second its finalReduceAsTarget list checked against its own.
            damage = FinalReduce(damage, m_data.finalReduceAsTarget, this);
           
            FEFixed reducedDamage = damage;
            damage = DamageBlock(damage);
            // The block notice is sent only when a block actually changed the damage.
            if (damage != reducedDamage) {//受到伤害减少
                if (ClientNotify.onSkillCast != null) ClientNotify.onSkillCast.GetHurt(caster.eId, eId, AttackResultType.DamageBlock, 0);
            }
            // The skill constant is added after every multiplier and reduction, so defense and
            // blocks never shrink it; the sum is rounded up.
            int finalDamage = (damage + caster.GetSkiDamageConst(skillCfg)).CeilToInt();
            if(finalDamage>0) {
                // Soul chain splitting happens before shields, so partners share the hit and this
                // unit keeps only its portion.
                finalDamage = SoulChain(caster, finalDamage);
                if (m_data.shield>0) {
                    // Any shield takes the whole hit; damage beyond the shield is not carried over
                    // to hp.
                    DeltaShield(-finalDamage,0);
                
                    if (caster.spec.shieldPenetrate > FEFixed.Zero) {
                        // The caster's shieldPenetrate is read as a raw fraction over 65536: an
                        // inner value of 32768 sends half the damage to hp as well.
                        DeltaHp(-(int)(finalDamage * caster.spec.shieldPenetrate.Inner() / 65536), caster, 0, false);
                    }
                } else {
                    // Lifesteal and reflect apply only on this unshielded branch.
                    DeltaHp(-finalDamage, caster, 0, false);
                    // 吸血
                    if (isPhysic&&!(caster.type==Obj3DType.Npc)) {
                        // Net effect on the caster is cure minus reflect: 100 damage with
                        // bloodSuck 0.1 and reflect 0.05 gives the caster +10-5=+5; Npc casters
                        // get neither.
                        int cure = FEFixed.CeilToInt( caster.m_data.bloodSuck * finalDamage );
                        // 反弹
                        int reflect = FEFixed.RoundToInt(m_data.reflectDamage * finalDamage);
                        caster.DeltaHp(cure - reflect, this, 0, false);
                    }
                }
                if (crit && ClientNotify.onSkillCast != null)
                    ClientNotify.onSkillCast.GetHurt(caster.eId, eId, AttackResultType.Crit, -finalDamage);
            }
            // The recorder is created after the direct damage and checked after the buffs are
            // applied, so it covers the buff phase only.
            var recorder = new HpRecordDisplayer(this);
            
            // effIndex is -1 when no effect was selected; the final damage is forwarded so
            // damage-scaled buffs can use it.
            if (effIndex >= 0) {
                this.buff.ToTarget(skillCfg.effects[effIndex].toTarget,
                   caster, skiImpl, finalDamage, chain);
            }
            recorder.Check(caster);
            
            // CritHit passives run on the caster after the buff phase.
            if(crit)caster.TriggerPassive(Trigger.CritHit);
            // 攻击触发物理技能
            if (isPhysic) {
                // 受击
                TriggerPassive(Trigger.PhysicGetHit);
                // The defender's PhysicGetHit fires before the caster's PhysicHit and HitBufSpec
                // checks, which see the defender's buffs as they stand after this hit.
                caster.TriggerPassive( Trigger.PhysicHit);
                caster.TriggerHitBufSpec(this);
            }
            if(AnyExist(PlayerState.Dead)) {
                // Kill passives fire whenever the target ends up Dead, including if it was already
                // Dead from something else during this resolution.
                caster.TriggerPassive(Trigger.Kill);
            }
        }

        // 非物理系技能造成的伤害，不会暴击，也不会触发丰富的被动技能
        // 主动技能(如果有)和buff同时释放
        public void Attacked(IFEPlayer caster, skill skillCfg,
            int effIndex, IDelayCall skiImpl, int chain)
        {
            // Same validity gate as the physical overload, but no hate is recorded for player
            // casters.
            if (!IAttacker.ValidAttack(skillCfg, caster, this))
                return;
            // 是否闪避
            if (!skillCfg.nomiss && room.rand.Range01() < m_data.doggle)
            {
                // 闪避
                if (ClientNotify.onSkillCast != null) ClientNotify.onSkillCast.GetHurt(caster.eId, eId, 
                        AttackResultType.Miss, 0);
            }
            else
            {
                // Only the skill constant is dealt: no attack scaling, crit, defense, matrix,
                // blocks or lifesteal.
                int damage = skillCfg.damageConst;
                if(damage>0)
                {
                    // Soul chain still splits player damage among linked units.
                    damage = SoulChain(caster, damage);
                    if (m_data.shield > 0)
                    {
                        // The shield absorbs the full share with no penetration, unlike the
                        // physical path.
                        DeltaShield(-damage, 0);
                    }
                    else
                    {
                        DeltaHp(-damage, caster, 0, false);
                    }
                }
                // As in ObjAttacked, the recorder spans only the buff phase.
                var recorder = new HpRecordDisplayer(this);
                if (effIndex >= 0)
                {
                    this.buff.ToTarget(skillCfg.effects[effIndex].toTarget,
                   caster, skiImpl, damage, chain);
                }
                
                recorder.Check(caster);
            }
        }
        #endregion

        #region 施法阶段
        // 施法 要考虑到读条技能 被延迟施法
        
        // return 被动技能也一同施放
        protected void CheckPassive(Trigger type, Func<FESkill, bool> func) {
            // Iterates the active entity's skills, so a morph swaps which passives can fire.
            for (int i = 0; i < entity.skills.Count; ++i) {
                FESkill ski = entity.skills[i];
                skill skiCfg = ski.skiCfg;
                // 施法前摇与后摇状态在决定施法判断更加准确
                if (ski.Prepared() && skiCfg.isPassive() && skiCfg.trigger.type == type &&
                    AllNotExist(PlayerState.DeadNow) && func(ski)) {
                    // Cast through ActuallyCast, which may abort when its chosen target is
                    // missing.
                    ActuallyCast(ski, ski.skiCfg);
                }
            }
        }
        // 触发各种状态的被动技能
        public virtual void TriggerPassive(Trigger type) {
            // Unlisted trigger types return false and never fire through this method; GetBufSpec
            // and HitBufSpec have their own entry points.
            CheckPassive(type, ski => {
                switch (type) {
                    case Trigger.Auto: return true;
                    case Trigger.Kill: return true;
                    case Trigger.PhysicHit: return true;
                    case Trigger.PhysicGetHit: return true;
                    case Trigger.CritHit: return true;
                    case Trigger.Die: return true;
                    case Trigger.Dieing: return true;
                    case Trigger.Born: return true;
                    // Hp ratio is in ten-thousandths. For example, current 3000 of 10000 is 3000,
                    // compared with the trigger's value[0]. HpG fires above the threshold and
                    // HpL fires below it.
                    case Trigger.HpG: return m_data.hp.current * FEFixed.DIMI.C/m_data.hp.max > ski.skiCfg.trigger.value[0];
                    case Trigger.HpL: return m_data.hp.current * FEFixed.DIMI.C/m_data.hp.max < ski.skiCfg.trigger.value[0];
                    // Accumulated hp loss is tracked by the skill itself; DeltaHp fires this on
                    // every loss.
                    case Trigger.HpAccum: return ski.HpAccum(ski.skiCfg.trigger.value[0]);
                    case Trigger.PhysicTargetChanged: return true;
                    case Trigger.Doggle: return true;
                }
                return false;
            });
        }
        internal void TriggerGetBufSpec(int groupId) {
            // Fires GetBufSpec passives whose trigger value list contains the given buff group id.
            CheckPassive(Trigger.GetBufSpec, ski => {
                return Array.IndexOf(ski.skiCfg.trigger.value, groupId) >= 0;
            });
        }
        // 物理系 带BUF对象
        internal void TriggerHitBufSpec(FEDriveAIObj target) {
            CheckPassive(Trigger.HitBufSpec, ski => {
                // Called on the caster after a physical hit; fires when the target holds any buff
                // listed in the trigger values.
                return target.buff.AnyExist(ski.skiCfg.trigger.value);
            });
        }
        // 战斗结算后 血量结果补正
        internal virtual void TeamResultPatch(List<EntityId> targets, bool isPhysic) { }
        #endregion

        #region 掉落回血回蓝
        /// <summary>
        /// Drop handling is a no-op at this level.
        /// </summary>
        public virtual void AddDrop(DropType type, int mId, int count) { }
        public virtual void RmvDrop(DropType type, int mId, int count) { }
        #endregion


        #region 战斗域

        
        /// <summary>
        /// Hate holds the last caster of another camp that attacked through the physical Attacked,
        /// even if that caster is gone.
        /// </summary>
        public EntityId GetHate() { return m_hate; }
        #endregion

        #region 初始化/析构
        /// <summary>
        /// Components are created once and kept across reuse; Initialize clears them instead of
        /// replacing them.
        /// </summary>
        public FEDriveAIObj()
        {
            m_buff = new Buffs(this); // ref this
            m_glories = new Glories(this);
            m_delayProc = new DelayProcImpl(this);
            m_main = new FEMain(this); // ref this
            m_morph = new FEMorph(this);
            spec = new TalentSpec();
            m_finder = new PathFinder();
        }
        public override void OnLockStepUpdate(int deltaMs) {
            // The base update runs before the buffs so the delay queue and cooldowns advance
            // first.
            base.OnLockStepUpdate(deltaMs);
            buff.OnLockStepUpdate(deltaMs);
            glory.Update();
            // 连锁到期
            if (room.timeMs >= m_chainValue.endAtMs) {
                m_chainValue.Clear(this);
            }
            // Auto passives are checked every tick, before the behavior tree acts.
            TriggerPassive(Trigger.Auto);
            // The tree is updated only when its evaluation succeeds.
            if (m_bnode.Evaluate()) {
                m_bnode.Update(deltaMs);
            }
            // DeadNow (set by Swallow) forces removal regardless of remaining lifetime.
            if (m_lifeMs > 0 || AnyExist(PlayerState.DeadNow)) {
                m_lifeMs -= deltaMs;
                if (m_lifeMs <= 0 || AnyExist(PlayerState.DeadNow)) {
                    // DieAfter sets a 1000 ms grace, so a dead unit lingers for that long and then
                    // revives or is cleared, depending on the Reborn flag.
                    if (AnyExist(PlayerState.Reborn)) {
                        Reborn();
                    } else {
                        ClearMe();
                    }
                }
            }
        }
        // 重生 按万分比恢复血量
        private void Reborn() {
            // The saved value is read before Recaculate, because Recaculate replaces m_rebornValue
            // from buffs that were cleared at death.
            int rebornValue = m_rebornValue;
            // Recalculating from the now-empty buffs drops the Dead flag and rebuilds the data.
            Recaculate();
            // Hp is restored as a share of max in FEFixed.DIMI.C units; m_lifeMs is left at or
            // below zero, so the countdown does not run again unless DeadNow is set.
            m_data.hp.current = m_data.hp.max * rebornValue / FEFixed.DIMI.C;
            ClientNotify.obj.Fire(this, ClientDisplay.Reborn);
        }
        internal virtual void Initialize(IFEBattle room, Camp camp, AttrInfo attr, CreateInfo create, int lifeMs) {
            // Each initialization takes a fresh unique id from the room, so ids are not reused
            // across lifetimes.
            base.Initialize(room, (long)room.IncThenGetUniqueId(), create.zone);
            extra.Clear();
            // 实例化天赋
            IAttacker owner = create.owner;
            if (owner != null)
            {
                // A summoned unit inherits its owner's extra skill, talent and glory ids, which
                // come from the owner's SummonAttrAppend talents.
                IList<attrTemplate._skidef> extraSkiDefs = owner.GetExtraSkiDefs();
                // 怪兽孵出的 技能状态
                for (int i = 0; i < extraSkiDefs.Count; ++i)
                {
                    switch (extraSkiDefs[i].type)
                    {
                        case SkillType.Skill: extra.skiIds.Add(extraSkiDefs[i].mId); break;
                        case SkillType.Talent: extra.talentIds.Add(extraSkiDefs[i].mId); break;
                        case SkillType.Glory: extra.gloryIds.Add(extraSkiDefs[i].mId); break;
                    }
                }
            }
           
            obj cfg = CSingleton<tab.obj>.Inst().Find(attr.mId);
            int[] talentIds = cfg.Decode(attr.talent);
            // Decoded talent ids are taken up to the first non-positive entry; anything after it
            // is ignored.
            for (int k = 0; k < talentIds.Length; ++k) {
                if (talentIds[k] > 0)
                {
                    extra.talentIds.Add(talentIds[k]);
                }
                else
                    break;
            }
            // 怪物挂载场景天赋
            if (type == Obj3DType.Monster) {
                // Only monsters whose config allows it get the map's talent, and only when the map
                // defines one.
                if (cfg.sceneTalent && room.mapCfg.talentId > 0)
                {
                    extra.talentIds.Add(room.mapCfg.talentId);
                }
            }
            FEDriveAIObj fEMonster = create.owner as FEDriveAIObj;
            m_camp = camp;
            m_chaosCamp = camp;
            m_attr = attr;
            // Root is passed down through driven summoners, so a summon of a summon still belongs
            // to the same player.
            m_root = fEMonster !=null? fEMonster.root : create.owner as IFEPlayer;
            // Without an owner the id is empty, so DieBefore of any unit never removes it.
            m_owner = create.owner !=null? create.owner.eId: new EntityId();
            m_dieWithOwner = create.dieWithOwner;
            m_lifeMs = lifeMs;
            m_bornAtMs = room.timeMs;
            m_bnode = null;
            m_script = null;
            m_path = room.Alloc<MovePath>();
            m_fight = false;
            m_phyTargetId = new EntityId();
            m_ski = null;
            m_skiTargetId = new EntityId();
            m_hate = new EntityId();
            m_hasTargetPos = false;
            m_targetPos = FEVector2D.zero;
            // State starts with no flags; buffs set nothing until Recaculate runs.
            m_state = 0;
            m_carrier = null;
            m_position = FEVector2D.zero;
            m_buff.Clear();
            m_glories.Clear();
            spec.Clear();
            m_moveType = MoveType.Stop;
            // Resetting the chain value clears the link without removing a buff; buffs were
            // already cleared above.
            m_chainValue = new ChainValue();
            guide = new GuidePos();
            m_recordHurt = 0;
            // 数据
            m_main.Initialize(attr);
            m_morph.Initialize(new AttrInfo());
            // Data comes from the main base entity; the morph starts empty, so entity resolves to
            // main.
            m_data = Data.Convert(m_main.BaseEntity);
            for (int i = 0; i < entity.features.Count; ++i) {
                // Base features feed the talent spec right away so that penetration and lifesteal
                // work before any Recaculate.
                BuffTalent(entity.features[i]);
            }
            // The finder must be ready before SetPosition, which pushes neighbors through it, and
            // before the path is initialized.
            finder.Initialize(this);
            SetPosition(create.pos);
            SetDirection(create.dir);
            m_path.Initialize(this);
            // 行为树
            m_bnode = room.ai.Alloc(this, main.obj.ai.move);
            // ai脚本
            m_script = AIScriptManager.factory.CreateObjAI(this, cfg.ai.logic);
            if (m_script!=null)
                m_script.Start();
            // 出生被动技能
            TriggerPassive(Trigger.Born);
            // Born passives fire first, then HpG is checked against the full starting hp.
            TriggerPassive(Trigger.HpG);
        }
        public override void UnInitialize() {
            // Frees the pooled tree and path allocated in Initialize; calling this without a prior
            // Initialize has nothing to free.
            m_glories.Clear();
            // 行为
            room.ai.Free(m_bnode);
            if(m_script!=null)
                m_script.Stop();
            m_path.Dispose();
        }
        #endregion

        #region 行为

        // 1. 寻找目标(检测范围内怪物/是否在场上)
        // 2. 普通攻击/技能攻击

        // 射击 attack --
        public void A()
        {
            // A missing or dead target ends the fight flag and does nothing else.
            FEDriveAIObj target = room.objs.Get(m_phyTargetId);
            if (target == null || target.AnyExist(PlayerState.Dead)) {
                m_fight = false;
            }
            else {
                // 使用交互行为
                m_fight = true;
                // Branches on the target id's type: monsters are attacked with the physic skill,
                // and NPCs are clicked.
                switch (targetId.type) {
                    case Obj3DType.Monster: {
                            // 选择物理技能攻击
                            if (entity.PhysicPrepared() ) {
                                // 主角运动能力
                                if (main.obj.movable) {
                                    FEVector2D worldDir = target.GetPosition() - GetPosition();
                                    if(!worldDir.AboutZero()) {
                                        // 面向目标
                                        SetDirection(worldDir);
                                    }
                                }
                                ActuallyCast(entity.physic, entity.physic.skiCfg);
                            }
                            break;
                        }
                    case Obj3DType.Npc: {
                            (target as FENpc).ClickNpc(this);
                            break;
                        }
                }
            }
        }

        void ActuallyCast(FESkill ski, skill skiCfg) {
            // 转换技能目标
            if (skiCfg.target.spec == skill.SpecifyType.Random) {
                // Candidate skill ids start at sparam[1], so sparam[0] is never picked.
                int i = room.rand.Range(1, skiCfg.target.sparam.Length);
                skiCfg = CSingleton<tab.skill>.Inst().Find(skiCfg.target.sparam[i]);
            }
            // spectype==none 实际上不推荐才去 应该用空射线查询指定位置给 方向整体发射技能
            FEDriveAIObj specTarget = null;
            switch ( skiCfg.target.spec ) {
                case skill.SpecifyType.Me: specTarget = this; break;
                case skill.SpecifyType.CurrTarget: {
                        // Current-target and hate-target casts abort silently when that unit is
                        // gone.
                        specTarget = room.Find(m_phyTargetId);
                        if(specTarget == null) {
                            return;
                        }
                        break;
                    }
                case skill.SpecifyType.HateTarget: {
                        specTarget = room.Find(m_hate);
                        if(specTarget==null) {
                            return;
                        }
                        break;
                    }
            }

            if (skiCfg.target.scope == skill.ScopeType.Point) {
                m_tmps.Clear();
                // sparam[0] selects the targeting rule: 5 is the chosen unit, 6 is the chosen unit
                // under hp limits, and any other value searches the area.
                int iGeneralRule = skiCfg.target.sparam[0];  // 普通规则
                // 指定目标
                if (iGeneralRule == 5) {
                    if (specTarget.AllNotExist(PlayerState.Dead))
                        m_tmps.Add(specTarget);
                } else if (iGeneralRule == 6) {
                    // 指定目标 满足血量条件
                    if (specTarget.AllNotExist(PlayerState.Dead)) {
                        // Rule 6 accepts another unit whose max hp is below sparam[1] and whose
                        // current hp is below sparam[2]; both limits are absolute hp, not ratios.
                        int maxHpLimit = skiCfg.target.sparam[1];
                        int hpPc = skiCfg.target.sparam[2];
                        if (specTarget != this)
                        {
                            int maxHp = specTarget.m_data.hp.max;
                            if (maxHp < maxHpLimit)
                            {
                                int curhp = specTarget.m_data.hp.current;
                                if (curhp < hpPc)
                                {
                                    m_tmps.Add(specTarget);
                                }
                            }
                        }
                    }
                }else { // 普通攻击
                    int maxCount = skiCfg.target.sparam[1];
                    // A negative count means one target.
                    if (maxCount < 0) {
                        maxCount = 1;
                    }
                    FEVector2D selfWorldPos = GetPosition();
                    // Reach is the FESkill distance when there is one, else the config range, in
                    // hundredths, plus both units' logic sizes.
                    FEFixed maxDist = FEFixed.New(ski!=null? ski.distance:skiCfg.cmAttackRange,100);
                    var itr = room.objs.First;
                    while (itr != null) {
                        FEDriveAIObj target = itr.Value;
                        itr = itr.Next;
                        if (target != this && IAttacker.ValidAttack(skiCfg, this, target) && ( target.GetPosition() - selfWorldPos ).magnitude < maxDist + target.entity.logicSize + entity.logicSize) {
                            m_tmps.Add(target);
                            // 排序
                            if (iGeneralRule == 0) {
                                // Rule 0 keeps units in list order and stops when full; with a
                                // count of 0 it still keeps the first unit, since the test runs
                                // after Add.
                                if (m_tmps.Count >= maxCount)
                                    break;
                            } else {
                                switch (iGeneralRule) {
                                    // Rules 1 and 2 sort by current hp (highest first, then lowest
                                    // first), rules 3 and 4 by attack the same way, and rule 7 by
                                    // distance with the farthest first.
                                    case 1: m_tmps.Sort((x, y) => - x.m_data.hp.current.CompareTo(y.m_data.hp.current)); break;
                                    case 2: m_tmps.Sort((x, y) => x.m_data.hp.current.CompareTo(y.m_data.hp.current)); break;
                                    case 3: m_tmps.Sort((x, y) => - x.m_data.attack.CompareTo(y.m_data.attack)); break;
                                    case 4: m_tmps.Sort((x, y) => x.m_data.attack.CompareTo(y.m_data.attack)); break;
                                        // 距离判定
                                    case 7: m_tmps.Sort((x, y) => {
                                        var xvec = x.GetPosition() - selfWorldPos;
                                        FEFixed xdist = xvec.sqrMagnitude;
                                        var yvec = y.GetPosition() - selfWorldPos;
                                        FEFixed ydist = yvec.sqrMagnitude;
                                        return -xdist.CompareTo(ydist); });
                                        break;
                                }
                                // 只取表格指定范围数量目标
                                if (m_tmps.Count > maxCount)
                                    m_tmps.RemoveAt(m_tmps.Count - 1);
                            }
                        }
                    }
                }
                // The cooldown is consumed only when at least one target was found.
                if (m_tmps.Count > 0) {
                    if (ski != null) ski.Cast();
                    CastToTargets(skiCfg, m_tmps.ConvertAll(it => it.eId));
                }
            } else {
                // Position casts always consume the cooldown and aim at the chosen unit's position
                // and facing.
                if (ski != null) ski.Cast();
                FEVector2D position = specTarget.GetPosition();
                FEVector2D direction = specTarget.GetDirection();
                // 释放指定位置技能
                CastToPosition(skiCfg, position, direction);
            }
        }

        public void CastSki() {
            // m_ski and m_skiTargetId come from CanCastSki; ActuallyCast resolves its own target
            // from the skill's target type, so the stored id only gates the cast.
            FEDriveAIObj target = room.Find(m_skiTargetId);
            if(target!=null) {
                ActuallyCast(m_ski, m_ski.skiCfg);
            }
        }
        // 是否位于范围内
        public bool InRange() {
            FEDriveAIObj target = room.objs.Get(m_phyTargetId);
            FEFixed dist = (target.GetPosition()- GetPosition()).magnitude;
            if (target.type==Obj3DType.Npc) {
                // NPCs use a fixed interaction reach of one unit plus both sizes.
                return dist < FEFixed.One + target.entity.logicSize + entity.logicSize; // 交互距离是指定值
            }
            // The Th1 margin keeps a unit that is exactly at range out of range, so it does not
            // flicker between states.
            return dist < entity.attackDistance + target.entity.logicSize + entity.logicSize - FEFixed.Th1;
        }

        // 是否可以增加仇恨 不能增加仇恨的目标 敌方保护辅助角色
        bool CheckPhysicReachable(FEDriveAIObj target, FEVector2D p) {
            // Allies are always seen; other camps are seen only while neither Sneak nor Unreal;
            // the check also requires a valid physic-skill target within view distance plus both
            // sizes.
            if (target != null && (camp == target.camp || ( target.AllNotExist(PlayerState.Sneak | PlayerState.Unreal))) && IAttacker.ValidAttack(entity.physic.skiCfg, this, target)) {
                FEFixed viewDist = entity.viewDistance + entity.logicSize + target.entity.logicSize;
                return (target.GetPosition() - p).magnitude < viewDist;
            }
            return false;
        }

        // 是否找到目标
        public bool FF() {
            // Units with no attack never acquire targets.
            if (m_data.attack <= 0)
                return false;
            FEDriveAIObj target = null;
            if (m_fight) {
                target = room.Find(m_phyTargetId);
                // The current target is kept while it stays reachable, which avoids switching to a
                // nearer unit mid-fight.
                if (CheckPhysicReachable(target, GetPosition())) {
                    return true;
                }
                m_fight = false;
                target = null;
            }
            // 策略：在固定视野内找最近的目标
            if (target == null) {
                if (entity.physic)
                    target = FindNearestTarget(entity.physic.skiCfg, entity.viewDistance);
                
            }

            // Assigns through the setter and returns the new id converted to bool, so an empty id
            // means no target.
            return ( targetId = target != null ? target.eId : new EntityId() );
        }

        // 是否获得了目标位置 ai设定目标位置 用来寻路
        internal bool HasTargetPos() {
            // Riding cancels any movement goal and prevents choosing a new one.
            if (m_carrier != null) {
                m_hasTargetPos = false;
            }

            FEVector2D pos = GetPosition();
            if (m_hasTargetPos) {
                FEFixed dist = (pos - m_targetPos).sqrMagnitude;
                FEFixed dt = speed*FEFixed.New(Global.lockStepInterval, 1000);
                // Arrival is within Th2 squared or within one tick's travel: speed 3 with a 100 ms
                // interval arrives within 0.3.
                if (dist <= FEFixed.Th2 || dist <= dt*dt) {
                    m_hasTargetPos = false;
                }
            }
            if (!m_hasTargetPos && m_carrier == null) {
                FEMonster farthestMonster = null;
                FEFixed farthestDist = FEFixed.MinValue;
                FEFixed rangeDist = ( main.viewDistance*main.viewDistance );
                var itr = room.objs.First;
                while (itr != null) {
                    FEMonster monster = itr.Value as FEMonster;
                    itr = itr.Next;
                    if (monster != null && !monster.isTower)
                    {
                        if (monster.AllNotExist(PlayerState.Dead)) {
                            if (monster.camp == camp)
                                continue;
                            FEFixed curDist = (pos - monster.GetPosition()).sqrMagnitude;
                            // Among living enemy non-tower monsters inside main's view distance,
                            // the one at the greatest distance wins.
                            if (curDist < rangeDist && ( farthestMonster == null || curDist > farthestDist )) {
                                farthestMonster = monster;
                                farthestDist = curDist;
                            }
                        }
                    }
                }
                if (farthestMonster != null) {
                    m_hasTargetPos = true;
                    FEFixed fract = farthestDist.Sqrt();
                    if (fract < FEFixed.Th1) {
                        // When the monster is almost at this unit's position, the goal is a random
                        // point one unit from it.
                        m_targetPos = farthestMonster.GetPosition() + room.rand.onUnitCircle;
                    } else {
                        // The goal lies one unit past the monster along the line from this unit:
                        // self at (0,0) and monster at (3,4) give (3.6,4.8).
                        m_targetPos = (farthestMonster.GetPosition() - pos)/fract + farthestMonster.GetPosition();
                    }
                }
            }

            if (m_hasTargetPos) {
                // Writes the field directly, so no PhysicTargetChanged passives fire when moving
                // clears the target.
                m_phyTargetId = EntityId.Empty;
            }
            return m_hasTargetPos;
        }

        // 敌方塔 寻找攻击目标或者防御
        internal bool IsEnemyTowerPhysicReachable() {
            // Like FF, but it searches within attack distance instead of view distance and has no
            // attack check.
            FEDriveAIObj target = room.Find(m_phyTargetId);
            if (m_fight) {
                // 在战斗 攻击距离检测
                if (CheckPhysicReachable(target, GetPosition())) {
                    return true;
                }
                // 于战斗 来到了不可攻击距离
                m_fight = false;
                target = null;
            }

            if (target == null) {
                if (entity.physic)
                    target = FindNearestTarget(entity.physic.skiCfg, entity.attackDistance);
            }

            return (targetId = target != null ? target.eId : new EntityId());
        }

        // 是否释放主动技能
        protected EntityId CheckSki(FESkill ski) {
            // Skill id 1 is skipped, along with skills that are on cooldown or passive.
            if (ski.skiCfg.id != 1 && ski.Prepared() && !ski.skiCfg.isPassive() ) {
                EntityId select = new EntityId();
                switch (ski.skiCfg.target.spec) {
                    case skill.SpecifyType.Me: select = eId; break;
                    case skill.SpecifyType.CurrTarget: select = m_phyTargetId; break;
                    case skill.SpecifyType.HateTarget: select = m_hate; break;
                }
                // 范围查询
                FEFixed dist = FEFixed.New(ski.distance, 100);
                // Other target types leave select empty, and the search relies on room.Find
                // returning nothing for it.
                FEDriveAIObj target = room.Find(select);
                // A strict squared test against the skill distance in hundredths, and the target
                // must be alive.
                if (target!=null && target.AllNotExist(PlayerState.Dead) && (target.GetPosition() - GetPosition()).sqrMagnitude < dist*dist) {
                    m_ski = ski;
                    return select;
                }
            }
            return EntityId.Empty;
        }
        // 是否主机主动技能
        protected virtual EntityId CheckSki() {
            // Returns an empty id at this level; CanCastSki checks it first.
            return EntityId.Empty;
        }

        // 是否释放主动技能
        public bool CanCastSki() {
            // Chaos blocks every active skill.
            if (AnyExist(PlayerState.Chaos)) {
                return false;
            }
            // 主动技能(主角)
            if (( m_skiTargetId = CheckSki() )) {
                return true;
            }
            for (int i = 0; i < entity.skills.Count; ++i) {
                FESkill ski = entity.skills[i];
                // Skills flagged aoyi are never auto-cast here.
                if (ski.aoyi) continue;
             
                // m_skiTargetId is reassigned on each try, so after a full failure it holds an
                // empty id.
                if ((m_skiTargetId = CheckSki(ski))) {
                    return true;
                }
            }
            return false;
        }

        // 玩家时间线技能中断
        protected void Interrupt() {
        }

        // 导航
        public void Nav(FEVector2D to) {
            m_pathDef.points.Clear();
            if(room.FindPath(GetPosition(), to, m_pathDef.points)) {
                // A one-point result is treated as no path, and the finder steers straight at the
                // goal.
                if(m_pathDef.points.Count>1) {
                    m_pathDef.Initialize();
                    m_path.Bind(m_pathDef);
                    return;
                }
            }

            SetTargetPos(to);
        }
        // 查询载体为自己
        public FEDriveAIObj GetRider() {
            // The first object in the room carrying this unit is returned; other riders are not
            // considered.
            return room.objs.Find(it => it.carrier == this);
        }

        // 载体加载骑手 主动
        public void Mount(EntityId eId) {
            // check 骑手为空的时候添加
            if (GetRider() == null) {
                var tgt = room.objs.Get(eId);
                if(tgt != null)
                    tgt._SetCarrier(this);
            }
        }
        // 骑乘骑手 被动
        public void Ride(EntityId eId) {
            // check 能否对目标交互
            if(AllNotExist(PlayerState.Dead | PlayerState.Dizz | PlayerState.Freeze | PlayerState.Silent)) {
                var finder = room.objs.Find(it => it.eId == eId);
                FENpc npc = finder as FENpc;
                if (npc != null) {
                    npc.ClickNpc(this);
                }
            }
        }

        // 卸下骑手
        public void Unmount() {
            FEDriveAIObj rider = GetRider();
            // Dismounting goes through _SetCarrier(null) so the client is told.
            if(rider!=null)
                rider._SetCarrier(null);
        }

        // 根据运动轨迹预测一段时间后的世界位置和世界方向 用来控制寻路的逻辑时终点矫正、
        public void PredictTrans(int timeMs, out FEVector2D worldPos, out FEVector2D forward) {
            if (m_carrier == null) {
                // The finder works in time since birth, so absolute room time is converted first.
                finder.PredictTrans(timeMs-GetSurvivalTime(), out worldPos, out forward);
            } else {
                // A rider predicts its carrier's position with its own facing.
                worldPos = m_carrier.GetPosition();
                forward = direction;
            }
        }
        public void RecordHurt(int deltaHp) {
            // Negative deltas are stored as positive hurt in all three accumulators;
            // VisitAndClearHurtData drains only this one.
            m_recordHurt += -deltaHp; //逻辑层记录
            m_main.RecordHurt(-deltaHp); // 主类型记录 方便显示
            m_morph.RecordHurt(-deltaHp);
        }

        #region 塔血量变动
        protected virtual void TowerDestroy(IAttacker killer, int old, int now) { }
        #endregion

        #region 同步死亡
        // after 主人死亡 NPC杀伤力未知 zeroHp ->die
        protected virtual void DieBefore(IAttacker killer) {
            var itr = room.objs.First;
            while(itr!=null) {
                var tmp = itr;
                // The iterator advances before removal, so removing the current node does not
                // break the walk.
                itr = itr.Next;
                // Only summons flagged dieWithOwner and owned by this id are removed.
                if(tmp.Value.m_dieWithOwner && tmp.Value.owner==eId) {
                    room.RmvDriveAI(tmp.Value.eId);
                }
            }
        }
        // 死亡之后
        protected virtual void DieAfter(IAttacker killer) {
            // 确保其他对象 在死亡到本对象销毁无法驱动 状态机锁定导致异常
            m_lifeMs = 1000;
        }
        #endregion


        // 获取物理技能目标 战斗中
        public FEDriveAIObj GetPhysicTarget() {
            // The conversion to bool tests for a non-empty id; dead targets are reported as none.
            if ((bool)m_phyTargetId) {
                FEDriveAIObj target = room.Find(m_phyTargetId);
                return target != null && target.AllNotExist(PlayerState.Dead) ? target : null;
            } else
                return null;
        }

        // 相对于上次
        protected int m_recordHurt;
        public int VisitAndClearHurtData() {
            // Returns the hurt since the last call and resets it.
            int hp = m_recordHurt;
            m_recordHurt = 0;
            return hp;
        }

        #region 技能目标搜索
        // 寻找最近的可攻击目标
        public EntityId FindNearestTarget(int skiId, FEFixed distance) {
            // Returns an empty id when nothing qualifies.
            skill skiCfg = CSingleton<tab.skill>.Inst().Find(skiId);
            var f = FindNearestTarget(skiCfg, distance);
            return f!=null? f.eId : new EntityId();
        }
        // 在一定范围内查询最近的目标
        FEDriveAIObj FindNearestTarget(skill skiCfg, FEFixed distance)
        {
            // A zero radius disables the search.
            if (distance == FEFixed.Zero) return null;
            var itr = room.objs.First;
            FEVector2D worldPos = GetPosition();
            FEDriveAIObj sel = null;
            FEFixed selDist = FEFixed.MaxValue;
            while (itr!=null) {
                FEDriveAIObj temp = itr.Value;
                itr = itr.Next;
                if ((camp == temp.camp || ( temp.AllNotExist(PlayerState.Sneak | PlayerState.Unreal) )) && IAttacker.ValidAttack(skiCfg, this, temp)) {
                    FEFixed dist = (temp.GetPosition() - worldPos).magnitude;
                    // 距离自动按照逻辑体积 逻辑体积是半径
                    if (dist >= distance + entity.logicSize + temp.entity.logicSize) {
                        continue;
                    }
                    // Ties keep the earlier unit in room order.
                    if (sel==null || dist < selDist) {
                        sel = temp;
                        selDist = dist;
                    }
                }
            }
            return sel;
        }
        // 在一定范围内查询目标 同区域
        internal FEDriveAIObj FindNpcInSqrRange(FEFixed sqrDistance, FEVector2D position, 
            Predicate<FEDriveAIObj> pred) { // if false 不再采集 跳过
            // Returns the first matching unit in room order, not the nearest; sqrDistance is
            // already squared.
            if (sqrDistance == FEFixed.Zero) return null;
            FEFixed selDist = FEFixed.MaxValue;
            var itr = room.objs.First;
            while (itr != null) {
                FEDriveAIObj temp = itr.Value;
                itr = itr.Next;
                // Requires the same zone and no Sneak or Unreal, whatever the camp; pred is
                // checked last.
                if (temp.AllNotExist(PlayerState.Sneak | PlayerState.Unreal) && temp.zone ==this.zone && ( temp.GetPosition() - position ).sqrMagnitude < sqrDistance && pred(temp)) {
                    return temp;
                }
            }
            return null;
        }
        #endregion

        #region fix技能
        // 强制指定目标 强制养成特定技能链
        public void __ForceCastToTargets(skill skiCfg, IList<EntityId> targets) {
            // The cooldown is consumed on the original skill id before any random substitution.
            var find = entity.FindSki(skiCfg.id);
            if (find != null) {
                find.Cast();
            }

            if (skiCfg.target.spec == skill.SpecifyType.Random) {
                int i = room.rand.Range(1, skiCfg.target.sparam.Length);
                skiCfg = CSingleton<tab.skill>.Inst().Find(skiCfg.target.sparam[i]);
            }
            CastToTargets(skiCfg, targets);
        }
        // 施法指定多个目标 全体攻击
        // 播放施法动画
        private void CastToTargets(skill skiCfg,IList<EntityId> targets) {
            // The common cooldown starts when the cast starts.
            m_comCoolDownAt = room.timeMs  + skiCfg.commonCD;

            int flyTime = 0;
            // 获取飞行时间
            if ( targets.Count>0 && skiCfg.flyDisplay.speed > 0 ) {
                // 固定位置规则
                // 原始值 * 100000 int /flySpeed =>ms
                // 假设技能目标固定 只训飞行一次时间 求出子弹飞来的时间
                FEDriveAIObj me = room.Find(targets[0]);
                FEFixed dist = (me.GetPosition() - GetPosition()).magnitude;
                // Flight time uses the first target's distance only: a distance of 2 and speed
                // 1000 give 2*100000/1000=200 ms.
                flyTime = (int)( dist*100000 ) /skiCfg.flyDisplay.speed;
            }
            // castLife 施法时间(受击前) hitLife 受击时间
            int life = skiCfg.castLife.logicMs + flyTime + skiCfg.hitLife.logicMs;
            if (ClientNotify.onSkillCast != null) {
                ClientNotify.onSkillCast.Cast2Targets(eId, skiCfg, targets);
            }
            // ski cast timeline 技能 170908 技能不能连续释放 也不允许一段时间内位置移动
            AddDelayProc(life, new _Cast2TargetResult(skiCfg, targets, IsPhysic(skiCfg)) );
        }
        // 向指定位置施法
        public void CastSki(skill skiCfg, FEVector2D targetPos, FEVector2D dir) {
                // Consumes the cooldown of the id passed in, then picks a random substitute as
                // ActuallyCast does.
                var find = entity.FindSki(skiCfg.id);
                if (find != null) {
                    find.Cast();
                }
            // 攻击点位选择
            if (skiCfg.target.spec == skill.SpecifyType.Random) {
                int i = room.rand.Range(1, skiCfg.target.sparam.Length);
                skiCfg = CSingleton<tab.skill>.Inst().Find(skiCfg.target.sparam[i]);
            }
            CastToPosition(skiCfg, targetPos,dir);
        }
        // 技能CD满足
        public bool CDSatisfy(int skiId) {
            // The physic skill is checked first; unknown ids return false.
            if (entity.physic != null && entity.physic.skiCfg.id == skiId)
                return entity.physic.Prepared();
            var findList = entity.skills.Find(it => it.skiCfg.id == skiId);
            return findList != null ? findList.Prepared() : false;
        }
        #endregion

        // 获取一个不超过地图限制的加减的位置
        public FEVector2D LimitSetOffset(FEVector2D pos, FEFixed radius) {
            // Each axis is flipped once if it leaves the area and is not checked again.
            FEVector2D delta = room.rand.onUnitCircle * radius;
            if(pos.x + delta.x<room.area.xMin || pos.x + delta.x > room.area.xMax) {
                delta.x *= -1;
            }
            if (pos.y + delta.y< room.area.yMin || pos.y + delta.y > room.area.yMax) {
                delta.y *= -1;
            }
            pos.x += delta.x;
            pos.y += delta.y;
            return pos;
        }
        // 随机位置
        public FEVector2D RandPos() {
            // Uniform over the room area's bounds.
            return new FEVector2D(room.rand.Range(room.area.xMin, room.area.xMax), room.rand.Range(room.area.yMin, room.area.yMax));
        }
        public FEVector2D RandPos(FEVector2D pos, int radiusMin, int radiusMax) {
            // The radius is linear between min and max, then kept inside the map by
            // LimitSetOffset.
            return LimitSetOffset(pos, room.rand.Range01() * (radiusMax - radiusMin) + radiusMin);
        }

        //随机数0~10000
        public int RandNum()
        {
            return room.rand.Range(0, 10000);
        }

        // 按类型和配置id查找对象
        public FEDriveAIObj Find(Obj3DType type, int mId)
        {
            // Matches the id type and the main config id, so morphs still match.
            return room.objs.Find(it => it.eId.type == type && it.main.mId == mId);
        }

        // 阵营按百位匹配
        private bool Match(IList<int> campIds, Camp camp)
        {
            for (int i = 0; i < campIds.Count; ++i) {
                // Camps match by hundreds: 101 and 150 match, 101 and 201 do not.
                if (campIds[i] / 100 == (int)camp / 100) {
                    return true;
                }
            }
            return false;
        }

        // 地图点位
        public FEVector2D FindPos(int posId)
        {
            // Looks up the map transform with this id.
            return Array.Find(room.smap.trans, it => it.id == posId).pos;
        }
        public FEVector2D FindDir(int posId)
        {
            MapManager.Tran tran = Array.Find(room.smap.trans, it => it.id == posId);
            // Returns the found transform's direction as a 2D vector.
            return new FEVector2D(tran.dir.x, tran.dir.y);
        }

        // 存活时间
        public int GetSurvivalTime()
        {
            // Counts from the birth time set in Initialize.
            return room.timeMs - m_bornAtMs;
        }
        public int GetTotalTime()
        {
            return room.timeMs;
        }
        #endregion

        #region Buff

        #region 召唤
        internal void SummonMonster(int mId, FEVector2D pos, FEVector2D dir, int lifeMs, bool dieWithOwner) {
            // Summons join this unit's current camp and zone, with this unit as owner.
            room.AddMonster(camp, new AttrInfo(mId), new CreateInfo(this, dieWithOwner, pos, dir, true, zone), lifeMs);
        }
        internal void SummonNpc(int mId, FEVector2D pos, FEVector2D dir, int lifeMs, bool dieWithOwner) {
            room.AddNpc(camp, new AttrInfo(mId), new CreateInfo(this, dieWithOwner, pos, dir, true, zone), lifeMs);
        }
        internal void SummonSprite(int mId, FEVector2D pos, FEVector2D dir, int lifeMs, bool dieWithOwner) {
            FENpc sprite = room.AddNpc(camp, new AttrInfo(mId), new CreateInfo(this, dieWithOwner, pos, dir, true, zone), lifeMs);
            // The sprite is mounted on this unit right away, so it moves with it.
            sprite._SetCarrier(this);
        }
        // 分身 继承血量和护盾
        internal void SummonClone(IAttacker caster, int lifeMs, bool dieWithOwner, effect effect) {
            FEDriveAIObj clone = null;
            FEVector2D pos = GetPosition();
            FEVector2D dir = GetDirection();
            // Offset along a random direction by both collision sizes plus Th1.
            pos += room.rand.onUnitCircle * (entity._collSize + m_main._collSize + FEFixed.Th1);
            switch (type) {
                case Obj3DType.Monster:
                    clone = room.AddMonster(camp, m_attr, new CreateInfo(this, dieWithOwner, pos, dir, true, zone), lifeMs);
                    break;
                case Obj3DType.Npc:
                    clone = room.AddNpc(camp, m_attr, new CreateInfo(this, dieWithOwner, pos, dir, true, zone), lifeMs);
                    break;
            }
            clone.m_data.hp.current = m_data.hp.current;
            clone.m_data.shield = m_data.shield;
            // The copied hp is clamped to the clone's own max.
            if (clone.m_data.hp.current > clone.m_data.hp.max) {
                clone.m_data.hp.current = clone.m_data.hp.max;
            }
            // Effect parameters from index 3 on are the buffs given to the clone.
            int[] sparam = new int[effect.value.sparam.Length - 3];
            for (int i = 0; i < sparam.Length; ++i) {
                sparam[i] = effect.value.sparam[i + 3];
            }
            clone.buff.ToTarget(sparam, caster, null, 0, 0);
        }
        #endregion

        // 闪现到我身边
        public void FlashInto(FEDriveAIObj caster, effect effect) {
            // The caster lands one unit from this unit, faces it, and takes it as target.
            caster.targetId = eId;
            FEVector2D offset = room.rand.onUnitCircle;
            FEVector2D pos = GetPosition();
            caster.SetPosition(pos - offset);
            caster.SetDirection(offset);
            ClientNotify.obj.Fire(this, ClientDisplay.SetPosition);
        }
        public int GetHpMax() {
            return m_data.hp.max;
        }
        public int GetHpCur() {
            return m_data.hp.current;
        }

        // 根据buff重新计算状态与属性
        public void Recaculate() {
            PlayerState old = m_state;
            // Recomputes from the buffs; flags, reborn share and chaos camp are replaced, not
            // merged.
            BuffTempValue temp = buff.Recaculate();
            m_state = temp.state;
            m_rebornValue = temp.rebornValue;
            m_chaosCamp = temp.chaosCamp;
            // Fear being gained or lost, or any of Dead, Freeze or Silent, interrupts.
            if (Check(m_state, old, PlayerState.Fear) || AnyExist(PlayerState.Dead | PlayerState.Freeze | PlayerState.Silent)) {
                Interrupt();
            }
            effect morphEff = buff.GetMorph();
            if (morphEff != null) {
                m_morph.Morph(morphEff.value.subType, morphEff.value.sparam[0]);
            } else {
                m_morph.Morph(0, 0);
            }
            // The spec is rebuilt from base features and then buff features, so removed buffs
            // leave no talent behind.
            spec.Clear();
            for (int i = 0; i < entity.features.Count; ++i) {
                BuffTalent(entity.features[i]);
            }
            for (int i = 0; i < buff.features.Count; ++i) {
                BuffTalent(buff.features[i]);
            }
            temp.Recac(entity.BaseEntity, temp, ref m_data);
            // Attack speed from the new data resets the physic skill timing.
            entity.PhysicReset(m_data.attackSpeed.value, m_data.attackSpeed.percent);
            ClientNotify.obj.Fire(this, ClientDisplay.Update);
        }

        private void BuffTalent(_effValue up) {
            switch (up.type)
            {
                case EffectType.CureAlter:
                    // Each case adds to what earlier features gave.
                    spec.cure += FEFixed.DIMI.InnerNew(up.sparam[0]);
                    break;// 法力恢复增幅
                case EffectType.ShieldPenetrate:
                    spec.shieldPenetrate += FEFixed.DIMI.InnerNew(up.sparam[0]);
                    break;// 护盾穿透
                case EffectType.DefensePenetrate:
                    spec.defensePenetrate += _VP.New(up.subType, up.sparam[0]);
                    break;// 防御穿透
                case EffectType.SummonLifeTime:
                    spec.summonLifeTime += FEFixed.DIMI.InnerNew(up.sparam[0]);
                    break;// 召唤单位生命时间
                case EffectType.SummonAttrAppend:// 为对象插入技能
                    SkillType sType = (SkillType)up.subType;
                    // Only skill types from Skill to Glory are inserted.
                    if (sType < SkillType.Skill || sType > SkillType.Glory) break;
                    spec.skidefs.Add(new attrTemplate._skidef { type = (SkillType)up.subType, 
                        mId = up.sparam[0],unlock =  0, display = attrTemplate.Display.Hide });
                    break;
                case EffectType.WeakAttack:
                    spec.weakAttack.Add(up);
                    break;// 对弱点目标伤害提供
                case EffectType.SkillDamageConst:// 技能伤害增幅
                    // Per-skill bonuses share one SKI entry keyed by sparam[1], created on first
                    // use.
                    var ski = spec.skis.Find(it => it.skiId == up.sparam[1]);
                    if (ski == null)
                    {
                        ski = new TalentSpec.SKI { skiId = up.sparam[1] };
                        spec.skis.Add(ski);
                    }
                    ski.damage += _VP.New(up.subType, up.sparam[0]);
                    break;
                case EffectType.SkillCD:// 技能公共CD增
                    var ski1 = spec.skis.Find(it => it.skiId == up.sparam[1]);
                    if (ski1 == null)
                    {
                        ski1 = new TalentSpec.SKI { skiId = up.sparam[1] };
                        spec.skis.Add(ski1);
                    }
                    ski1.cd += _VP.New(up.subType, up.sparam[0]);
                    break;
                case EffectType.SkillDistance:// 技能施法范围增加
                    var ski2 = spec.skis.Find(it => it.skiId == up.sparam[1]);
                    if (ski2 == null)
                    {
                        ski2 = new TalentSpec.SKI { skiId = up.sparam[1] };
                        spec.skis.Add(ski2);
                    }
                    ski2.distance += _VP.New(up.subType, up.sparam[0]);
                    break;
                case EffectType.SkillReplace:
                    // An entry whose source or target is sparam[0] is redirected: A→B followed by
                    // B→C becomes A→C.
                    var find = spec.replaces.Find(it => it.src == up.sparam[0] || it.tgt == up.sparam[0]);
                    if (find != null)
                    {
                        find.tgt = up.sparam[1];
                    }
                    else
                    {
                        spec.replaces.Add(new TalentSpec.SkiReplace { src = up.sparam[0], tgt = up.sparam[1] });
                    }
                    break;
            }
        }

        // 弱点攻击
        public FEFixed PhysicWeakStrength(FEFixed damage,FEDriveAIObj target) {
            // The target's hp ratio; each matching talent compares it with sparam[0] and adds
            // sparam[1] times the damage.
            FEFixed stregnth = FEFixed.New(target.m_data.hp.current, target.m_data.hp.max);
            for (int i = 0; i < spec.weakAttack.Count; ++i) {
                var attack = spec.weakAttack[i];
                if(attack.type == EffectType.WeakAttack &&
                    target.entity.Satisfy((GroundFly)attack.sparam[2], (Prof)attack.sparam[3], (RangeType)attack.sparam[4])) {
                    // 血量高于某个 伤害增幅
                    switch (attack.subType) {
                        case 1: {
                                if(stregnth>FEFixed.DIMI.InnerNew(attack.sparam[0])) {
                                    damage += damage * FEFixed.DIMI.InnerNew(attack.sparam[1]);
                                }
                                break;
                            }
                        case 2: {
                                // 血量低于某个 伤害增幅
                                if(stregnth <FEFixed.DIMI.InnerNew(attack.sparam[0])) {
                                    damage += damage * FEFixed.DIMI.InnerNew(attack.sparam[1]);
                                }
                                break;
                            }
                    }
                }
            }
            return damage;
        }

        public void DeltaHp(int deltaHp, IAttacker killer, int attackType, bool dot) {
            // Holy blocks all hp loss.
            if ((state & PlayerState.Holy) == PlayerState.Holy && deltaHp < 0) {
                deltaHp = 0;
            }
            // Zero deltas and units at zero hp are ignored, so the dead cannot be healed here.
            if(deltaHp==0 || !(m_data.hp.current > 0)) return;
            if (deltaHp < 0) {
                // 负数 战斗状态
                const int percent = 100;
                if (attackType>0) {
                    matrix m = CSingleton<tab.matrix>.Inst().Find(attackType);
                    // A positive attack type scales the loss by the matrix in percent.
                    deltaHp = deltaHp * m.value[entity.obj.defenseType-1] / percent;
                }
                RecordHurt(deltaHp);

                // 受损
                TriggerPassive(Trigger.HpAccum);
            } else {
                // 溢出转盾
                if (m_data.overflow > 0) {
                    // Overheal past max converts to shield: at 90 of 100 a heal of 30 leaves 20
                    // over, scaled by overflow over FEFixed.DIMI.C.
                    int over = m_data.hp.current + deltaHp - m_data.hp.max;
                    if (over > 0) {
                        // 累加
                        DeltaShield(  (over * m_data.overflow ) /FEFixed.DIMI.C, 0);
                    }
                }
            }

            if (!(m_data.hp.current + deltaHp > 0)) {
                // Dieing fires before hp is written, so passives still see the old hp.
                TriggerPassive(Trigger.Dieing); // 血量归零
            }

            int old = m_data.hp.current;
            m_data.hp.current += deltaHp;
            if (m_data.hp.current < 0) m_data.hp.current = 0;
            if (m_data.hp.current > m_data.hp.max) {
                m_data.hp.current = m_data.hp.max;
            }
            int now = m_data.hp.current;

            // 塔不需要归零时替换State
            TowerDestroy(killer, old, now);

            if (now <= 0) {
                DieBefore(killer);
            }

            // Hp is read again after the overridable hooks, so any change made there is seen.
            now = m_data.hp.current;
            if (now<= 0) {
                TriggerPassive(Trigger.Die); // 死亡
            }

            if (m_data.hp.current <= 0) {
                buff.Clear();
                // 重生安排 保留Reborn值
                bool isReborn = AnyExist(PlayerState.Reborn);
                // Every flag but Reborn is dropped; OnLockStepUpdate later uses it to choose
                // Reborn or ClearMe.
                m_state = PlayerState.Dead;
                if(isReborn) {
                    m_state |= PlayerState.Reborn;
                }
                DieAfter(killer);
                ClientNotify.obj.Fire(this, ClientDisplay.Die);
            } else
            {
                // HpG and HpL fire only when a living unit's hp changed.
                if(now!=old) {
                    TriggerPassive(Trigger.HpG);
                    TriggerPassive(Trigger.HpL);
                }
            }

            // 解除连锁
            if(now<m_chainValue.cancel) {
                m_chainValue.Clear(this);
            }

            ClientNotify.obj.Fire(this, ClientDisplay.Update);
        }

        public void DeltaShield(int value, int dim) {
            // dim scales the current shield in FEFixed.DIMI.C units before the add; with dim 0 the
            // value is added as is: 50 plus -80 clamps to 0.
            int shield = ((int)((m_data.shield*dim)/FEFixed.DIMI.C))+value;
            m_data.shield += shield;
            if (m_data.shield < 0) m_data.shield = 0;
        }

        public int DebuffResist(int type, int timeMs) {
            var f = m_data.debufResists.Find(itr => itr.type == type);
            if (f != null) {
                // A duration of 3000 with value 500 and percent 0.1 becomes 3000-800=2200.
                timeMs -= f.vp.value + ((FEFixed)timeMs*f.vp.percent).RoundToInt();
            }
            if (timeMs < 1) {
                // At least 1 ms remains.
                timeMs = 1;
            }
            return timeMs;
        }
        #endregion

        #region 目标选择与增加仇恨
        // 施法者类型 or 作用对象类型

        internal override void ToEveryTarget(skill skillCfg, List<EntityId> targets, bool isPhysic, IDelayCall skiImpl = null) {
            // One chain id is shared by all targets of this cast.
            int chain = room.IncThenGetUniqueId();
            // 施法计算
            int select = skillCfg.effects.Count > 0 ? room.rand.Select(skillCfg.effects as IList<skill._effect>, it => it.weight) : -1;
            for (int i = 0; i < targets.Count; ++i) {
                FEDriveAIObj obj = room.objs.Get(targets[i]);
                if (obj != null) {
                    // ski attack?
                    obj.Attacked(this, skillCfg, isPhysic, select, skiImpl,chain);
                }
            }
            // attack结束后 赋值血量填写
            var recorder = new HpRecordDisplayer(this);
            
            if (select >= 0) {
                // toMe buffs are applied once, after every target was hit.
                this.buff.ToMe(skillCfg.effects[select].toMe, skiImpl, chain);
            }
            recorder.Check(this);
        }
        #endregion

        #region 掉落
        // 通关奖励
        internal void PassGateAward() {
            // Units without a root player get no clear reward.
            if (m_root != null) {
                // 玩家对象 获取掉落
                m_root.DropToMe(main.alv.drop.breakthrogh,0);
            }
        }
        #endregion
    }
}
