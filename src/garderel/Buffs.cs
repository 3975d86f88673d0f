/*
 * Keeps the timed effects on one FEDriveAIObj and runs its instant ones. To looks each effect id
 * up in the effect table and either stores it as a Buff (duration above zero), queues it as a
 * DelayEff (duration 0 with a delay), or applies it at once through OnlyOnce. OnLockStepUpdate
 * advances every stored Buff and DelayEff each step, expiring, activating and ticking them.
 * Removals and activations call the owner's Recaculate before the IBuffListener list. This class's
 * Recaculate folds the active buffs into a BuffTempValue and rebuilds the features list and the
 * immune group list that To checks.
 */
namespace garderel
{
    using System;
    using System.Collections.Generic;
    using garderel.cfg;
    using Util;
    public class Buffs
    {
        #region Inner Define
        /// <summary>
        /// One stored timed effect. It becomes active once timeMs reaches eff.delayActive and
        /// expires once timeMs reaches eff.delayActive + lifeMs. With eff.interval above zero it
        /// also ticks at delayActive + k * interval.
        /// </summary>
        public class Buff
        {
            /// <summary>
            /// Milliseconds since the buff was added, advanced by OnLockStepUpdate; To starts it at
            /// 0.
            /// </summary>
            public int timeMs;  
            /// <summary>
            /// Set from the owner's DebuffResist result for eff.duration, and counted from the end
            /// of eff.delayActive rather than from the add.
            /// </summary>
            internal int lifeMs;  //生存时间

            /// <summary>
            /// Tick number count + 1 fires when timeMs reaches delayActive + (count + 1) *
            /// interval.
            /// </summary>
            internal int count;   //周期影响次数
            private effect m_eff;
            /// <summary>
            /// Guid passed to To; TryRmv removes every buff carrying a given guid.
            /// </summary>
            private int m_uId;
            /// <summary>
            /// The caster's drop owner, or null when To had no caster as with ToMe. Periodic ticks
            /// charge their hp changes to it, and a Chaos buff only counts when it is set, taking
            /// its camp.
            /// </summary>
            internal IFEPlayer giveto;

            internal int _uId { get { return m_uId; } }
            public effect eff { get { return m_eff; } }

            public Buff(effect eff, int _uId, IAttacker caster)
            {
                m_eff = eff;
                m_uId = _uId;
                this.giveto = caster != null ? caster.GetDropOwner() : null;
            }

            /// <summary>
            /// Counts the buffs in the given list that have this buff's effect id, including this
            /// buff itself if it is in that list.
            /// </summary>
            public int Overlapped(LinkedList<Buff> buffs)
            {
                int lap = 0;
                for (LinkedListNode<Buff> cur = buffs.First; cur != null; cur = cur.Next)
                {
                    if (cur.Value.eff.id == this.eff.id)
                    {
                        ++lap;
                    }
                }

                return lap;
            }
        }

        /// <summary>
        /// An instant effect (duration 0) whose application waits eff.delayActive milliseconds;
        /// timeMs is the wait so far.
        /// </summary>
        public class DelayEff
        {
            internal int timeMs;
            private effect m_eff;
            public effect eff { get { return m_eff; } }

            public DelayEff(effect eff)
            {
                m_eff = eff;
            }
        }
        #endregion

        #region Public Property
        /// <summary>
        /// Insertion order matters: the Morph buff is kept at the head and other buffs are
        /// appended, so a scan from Last meets the newest first.
        /// </summary>
        public LinkedList<Buff> buffs = new LinkedList<Buff>();

        public LinkedList<DelayEff> delayEffs = new LinkedList<DelayEff>();

        /// <summary>
        /// Rebuilt by Recaculate from the active buffs whose effect type is in the 200s.
        /// </summary>
        public List<_effValue> features = new List<_effValue>();                    //带特殊功能
        #endregion

        #region Inner Implementation
        /// <summary>
        /// Effect group ids that To refuses. Recaculate rebuilds the list from active Immune buffs,
        /// and Clear empties it.
        /// </summary>
        private List<int> m_immunes = new List<int>();
        private FEDriveAIObj m_owner;
        public readonly TListener<IBuffListener> listeners = new TListener<IBuffListener>();
        public Buffs(FEDriveAIObj owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Only the head is checked. To keeps at most one Morph (502) buff and always inserts it with
        /// AddFirst, so if one exists it is first.
        /// </summary>
        public effect GetMorph()
        {
            var node = this.buffs.First;
            if (node != null && node.Value.eff.value.type == EffectType.Morph)
                return node.Value.eff;
            return null;
        }

        /// <summary>
        /// True if any stored buff, active or still in its delay, has an effect id in buffIds. An
        /// empty array gives false, and a null one makes Array.IndexOf throw.
        /// </summary>
        public bool AnyExist(int[] buffIds)
        {
            for (LinkedListNode<Buff> cur = this.buffs.First; cur != null; cur = cur.Next)
            {
                int idx = Array.IndexOf(buffIds, cur.Value.eff.id);
                if (idx >= 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the effects to the owner with no caster, so buffs get a null giveto and sputter
        /// damage is 0.
        /// </summary>
        public void ToMe(int[] effectIds, IDelayCall skiImpl, int guid)
        {
            this.To(null, effectIds, skiImpl, 0, guid);
        }

        public void ToTarget(int[] effectIds, IAttacker caster,
            IDelayCall skiImpl, int damage, int guid)
        {
            this.To(caster, effectIds, skiImpl, damage, guid);
        }

        /// <summary>
        /// Handles the ids in order. Once the owner is Dead, the remaining ids are dropped. Ids
        /// with no table entry, an immune group, or a target type the owner doesn't satisfy are
        /// skipped. An effect with negative duration matches neither branch and does nothing.
        /// </summary>
        void To(IAttacker caster, int[] effectIds, IDelayCall skiImpl, int damage, int guid)
        {
            for (int n = 0; n < effectIds.Length; ++n)
            {
                int id = effectIds[n];
                if (m_owner.AnyExist(PlayerState.Dead))
                    return;

                effect eff = CSingleton<tab.effect>.Inst().Find(id);
                if (eff == null || this.m_immunes.Contains(eff.groupId))
                    continue;

                if (!m_owner.entity.Satisfy(eff.targetType))
                    continue;

                if (eff.duration > 0)
                {
                    // Lifetime after the owner's resistance to this group has been applied to
                    // eff.duration.
                    int timeMs = m_owner.DebuffResist(eff.groupId, eff.duration);
                    Buff newBuf = new Buff(eff, guid, caster) { count = 0, timeMs = 0, lifeMs = timeMs, };
                    // Only one Morph may exist. The first existing Morph is removed and notified,
                    // then the new one goes to the head, which GetMorph relies on.
                    if (eff.value.type == EffectType.Morph)
                    {
                        for (LinkedListNode<Buff> cur = this.buffs.First; cur != null; cur = cur.Next)
                        {
                            if (cur.Value.eff.value.type == eff.value.type)
                            {
                                var rmv = cur.Value;
                                this.buffs.Remove(cur);
                                NotifyRmv(rmv);
                                break;
                            }
                        }
                        this.buffs.AddFirst(newBuf);
                    }
                    else if (newBuf.eff.overlapped > 0)
                    {
                        // Keeps at most eff.overlapped copies of this effect id. The scan starts
                        // from the newest, and the overlapped-th match is removed before
                        // appending. Example: overlapped 3 with copies A, B, C (oldest first)
                        // counts C and B, then removes A; overlapped 1 replaces the single copy.
                        int lap = 0;
                        for (LinkedListNode<Buff> cur = this.buffs.Last; cur != null; cur = cur.Previous)
                        {
                            if (cur.Value.eff.id == newBuf.eff.id)
                            {
                                if (lap + 1 >= newBuf.eff.overlapped)
                                {
                                    this.buffs.Remove(cur);
                                    NotifyRmv(cur.Value);
                                    break;
                                }

                                ++lap;
                            }
                        }
                        this.buffs.AddLast(newBuf);
                    }
                    else
                    {
                        this.buffs.AddLast(newBuf);
                    }
                    
                    // Fires OnAdd now only if there is no delay; otherwise OnLockStepUpdate fires
                    // it on the step where timeMs crosses delayActive.
                    NotifyAdd(newBuf);

                    m_owner.TriggerGetBufSpec(eff.groupId);
                }
                else if (eff.duration == 0)
                {
                    // Zero-duration effects with a delay wait in delayEffs. Their caster, skill
                    // context, damage and guid are not kept.
                    if (eff.delayActive > 0)
                    {
                        delayEffs.AddLast(new DelayEff(eff) { timeMs = 0 });
                    }
                    else
                    {
                        this.OnlyOnce(eff, caster, skiImpl, damage, guid);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every buff that was added with this guid. The next node is taken before a
        /// removal, so the walk continues past removed nodes. Each removal recalculates the owner
        /// and notifies the listeners.
        /// </summary>
        internal void TryRmv(int guid)
        {
            LinkedListNode<Buff> cur = this.buffs.First;
            while (cur != null)
            {
                LinkedListNode<Buff> tmp = cur;
                cur = cur.Next;

                if (tmp.Value._uId == guid)
                {
                    Buff buff = tmp.Value;
                    this.buffs.Remove(tmp);
                    NotifyRmv(buff);
                }
            }
        }

        /// <summary>
        /// Removes every buff whose group id is listed; a Dispel effect's sparam supplies the list.
        /// A buff's Value is still readable after its node is removed.
        /// </summary>
        internal void Dispel(int[] groupIds)
        {
            LinkedListNode<Buff> cur = this.buffs.First;
            while (cur != null)
            {
                LinkedListNode<Buff> tmp = cur;
                cur = cur.Next;

                if (Array.Exists(groupIds, it => it == tmp.Value.eff.groupId))
                {
                    this.buffs.Remove(tmp);
                    NotifyRmv(tmp.Value);
                }
            }
        }

        /// <summary>
        /// Empties all lists without OnRmv or a recalculation; listeners get OnClear instead.
        /// </summary>
        public void Clear()
        {
            m_immunes.Clear();
            this.buffs.Clear();
            this.delayEffs.Clear();
            this.features.Clear();

            LinkedListNode<IBuffListener> cur = this.listeners.list.First;
            while (cur != null)
            {
                LinkedListNode<IBuffListener> tmp = cur;
                cur = cur.Next;

                tmp.Value.OnClear();
            }
        }

        internal void ForceUpdate()
        {
            m_owner.Recaculate();
        }

        /// <summary>
        /// Order per buff: advance time, expire, activate, tick. A buff removed this step is not
        /// activated, but still goes through the tick check below using its final time.
        /// </summary>
        internal void OnLockStepUpdate(int deltaMs)
        {
            LinkedListNode<Buff> cur = this.buffs.First;
            while (cur != null)
            {
                LinkedListNode<Buff> tmp = cur;
                cur = cur.Next;

                Buff buff = tmp.Value;
                if (buff == null) continue;

                // Time before this step, used to detect the one step that crosses delayActive.
                int progressMs = buff.timeMs;
                buff.timeMs += deltaMs;
                
                // Example: delayActive 500, lifeMs 3000 and interval 1000 expire at 3500 and tick
                // at 1500, 2500 and 3500. The 3500 tick still runs in the step that removes the
                // buff.
                if (buff.timeMs >= buff.eff.delayActive + buff.lifeMs)
                {
                    // Skips a node that was already detached from this list earlier in the step.
                    if (this.buffs == tmp.List)
                    {
                        this.buffs.Remove(tmp);
                        NotifyRmv(buff);
                    }
                }

                if (progressMs < buff.eff.delayActive && buff.timeMs >= buff.eff.delayActive && tmp.List == this.buffs)
                {
                    this.NotifyActive(buff);
                }
                // At most one tick per step: a delta that spans two intervals fires one tick now
                // and the next on the following step.
                if (buff.eff.interval > 0 && buff.timeMs >= buff.eff.delayActive + (buff.count + 1) * buff.eff.interval)
                {
                    ++buff.count;
                    this.DotLike(buff.eff, buff.giveto, true);
                }
            }

            LinkedListNode<DelayEff> tmp2 = this.delayEffs.First;
            while (tmp2 != null)
            {
                LinkedListNode<DelayEff> cur2 = tmp2;
                tmp2 = tmp2.Next;

                DelayEff eff = cur2.Value;
                if (eff == null) continue;

                // Once the wait reaches delayActive, the effect leaves the queue and runs with a
                // null caster, a null skill context, damage 0 and guid 0.
                eff.timeMs += deltaMs;

                if (eff.timeMs >= eff.eff.delayActive)
                {
                    this.delayEffs.Remove(cur2);
                    this.OnlyOnce(eff.eff, null, null, 0, 0);
                }
            }
        }

        /// <summary>
        /// Applies one hit of a periodic or instant stat effect. dot is true for buff ticks and
        /// false when called from OnlyOnce, and it is passed on to DeltaHp.
        /// </summary>
        private void DotLike(effect eff, IAttacker giveto, bool dot)
        {
            switch (eff.value.type)
            {
                case EffectType.HpMax:  //后
                case EffectType.HpCur:
                case EffectType.HpLost:
                case EffectType.DefenseDamage:
                    // subType 0 means a flat amount sparam[0] with a zero ratio. Any other subType
                    // uses sparam[0] as a ratio of the base value with no flat part. Example:
                    // subType 0 with sparam[0] -50 gives HpChange(hp, -50, 0) = -50 whatever the
                    // hp.
                    int num = eff.value.subType == 0 ? eff.value.sparam[0] : 0;
                    int deno = eff.value.subType == 0 ? 0 : eff.value.sparam[0];

                    // Must be created before the DeltaHp call and checked after it, so the hp
                    // change falls between them.
                    HpRecordDisplayer recorder = new HpRecordDisplayer(m_owner);
                    if (eff.value.type == EffectType.HpMax)
                        this.DeltaHp(0, HpChange(m_owner.data.hp.max, num, deno), giveto, dot);
                    if (eff.value.type == EffectType.HpCur)
                        this.DeltaHp(0, HpChange(m_owner.data.hp.current, num, deno), giveto, dot);
                    if (eff.value.type == EffectType.HpLost)
                        this.DeltaHp(0, HpChange(m_owner.data.hp.max - m_owner.data.hp.current, num, deno), giveto, dot);
                    if (eff.value.type == EffectType.DefenseDamage)
                        this.DeltaHp(0, HpChange(m_owner.data.defense, num, deno), giveto, dot);

                    recorder.Check(m_owner);
                    break;
                case EffectType.Shield:  //后
                    // subType 0 passes sparam[0] as DeltaShield's first argument; any other
                    // subType passes it as the second.
                    if (eff.value.subType == 0)
                        m_owner.DeltaShield(eff.value.sparam[0], 0);
                    else
                        m_owner.DeltaShield(0, eff.value.sparam[0]);
                    break;
                case EffectType.SkillSpeed:  //后
                    //灵机下降
                    m_owner.entity.DeltaSkillCd(eff.value.subType, eff.value.sparam[0]);
                    break;
                // Unlike the other hp types, Dot takes both a flat part sparam[0] and a ratio
                // sparam[1] of max hp, and uses subType as DeltaHp's attackType.
                case EffectType.Dot:
                    HpRecordDisplayer recorder1 = new HpRecordDisplayer(m_owner);
                    int maxHp = m_owner.data.hp.max;

                    int num1 = eff.value.sparam[0];
                    int deno1 = eff.value.sparam[1];

                    int y = HpChange(maxHp, num1, deno1);
                    this.DeltaHp(eff.value.subType, y, giveto, true);

                    recorder1.Check(m_owner);
                    break;
            }
        }
        private void NotifyAdd(Buff bf)
        {
            if (bf.eff.delayActive <= 0)
                NotifyActive(bf);
        }

        /// <summary>
        /// Recalculates the owner before OnRmv, so listeners see stats without the removed buff.
        /// The next listener is taken before each call, so removing the current listener inside its
        /// callback doesn't break the walk.
        /// </summary>
        private void NotifyRmv(Buff bf)
        {
            m_owner.Recaculate();
            LinkedListNode<IBuffListener> cur = this.listeners.list.First;
            while (cur != null)
            {
                LinkedListNode<IBuffListener> tmp = cur;
                cur = cur.Next;

                tmp.Value.OnRmv(bf.eff);
            }
        }
        /// <summary>
        /// Recalculates first, then calls OnAdd on each listener. It runs when a buff becomes
        /// active, which can be later than when it was added.
        /// </summary>
        private void NotifyActive(Buff bf)
        {
            m_owner.Recaculate();
            LinkedListNode<IBuffListener> cur = this.listeners.list.First;
            while (cur != null)
            {
                LinkedListNode<IBuffListener> tmp = cur;
                cur = cur.Next;

                tmp.Value.OnAdd(bf.eff);
            }
        }

        /// <summary>
        /// Skips buffs still in their delay. Active buffs are folded in list order into a fresh
        /// result, and features and m_immunes are rebuilt from scratch each call.
        /// </summary>
        internal BuffTempValue Recaculate()
        {
            this.features.Clear();  //带特殊功能
            this.m_immunes.Clear();
            BuffTempValue eft = new BuffTempValue { state = PlayerState.Normal };
            LinkedListNode<Buff> cur = this.buffs.First;
            while (cur != null)
            {
                Buff buf = cur.Value;
                cur = cur.Next;

                if (buf.timeMs < buf.eff.delayActive) continue;

                // The hundreds digit of the effect type picks the handling. Types 100–199 are
                // summed into the result and 200–299 go to features. Every other type, such as
                // Morph (502, giving 5), is handled one by one in default.
                switch ((int)buf.eff.value.type / 100)
                {
                    case 1:
                        {
                            eft.Add(buf.eff.value);
                            break;
                        }
                    case 2:
                        {
                            this.features.Add(buf.eff.value);
                            break;
                        }
                    default:
                        if (buf.eff.value.type == EffectType.Dizz)
                        {
                            eft.state |= PlayerState.Dizz;
                        }
                        else if (buf.eff.value.type == EffectType.Freeze)
                        {
                            eft.state |= PlayerState.Freeze;
                        }
                        else if (buf.eff.value.type == EffectType.Silent)
                        {
                            eft.state |= PlayerState.Silent;
                        }
                        else if (buf.eff.value.type == EffectType.Chaos)
                        {
                            if (buf.giveto != null) //控制
                            {
                                eft.state |= PlayerState.Chaos;
                                // With several Chaos buffs, the camp of the last one in list order
                                // wins.
                                eft.chaosCamp = buf.giveto.camp;
                            }
                        }
                        else if (buf.eff.value.type == EffectType.Holy)
                        {
                            eft.state |= PlayerState.Holy;
                        }
                        else if (buf.eff.value.type == EffectType.Sneak)
                        {
                            // Assigns instead of OR-ing, so flags set by earlier buffs in the list
                            // are dropped, while later buffs still add theirs.
                            eft.state = PlayerState.Sneak;
                        }
                        else if (buf.eff.value.type == EffectType.Unreal)
                        {
                            eft.state |= PlayerState.Unreal;
                        }
                        else if (buf.eff.value.type == EffectType.Immune)
                        {
                            for (int n = 0; n < buf.eff.value.sparam.Length; ++n)
                            {
                                m_immunes.Add(buf.eff.value.sparam[n]);
                            }
                        }
                        else if (buf.eff.value.type == EffectType.Morph)
                        {
                            eft.state |= PlayerState.Morph;
                        }
                        else if (buf.eff.value.type == EffectType.Reborn)
                        {
                            eft.state |= PlayerState.Reborn;

                            // Keeps the largest sparam[0] among the Reborn buffs.
                            if (buf.eff.value.sparam[0] > eft.rebornValue)
                            {
                                eft.rebornValue = buf.eff.value.sparam[0];
                            }
                        }
                       
                        break;
                }
            }
            return eft;
        }

        /// <summary>
        /// Integer math, so the ratio part truncates. With dimi 0 the result is just value.
        /// </summary>
        private int HpChange(int hp, int value, int dimi)
        {
            return hp * dimi / FEFixed.DIMI.C + value;
        }

        /// <summary>
        /// Only gains are boosted by the owner's cure spec; damage passes unchanged, and a zero
        /// change is dropped. Example: deltaHp 100 with cure.Inner() 32768 becomes 100 + 100 *
        /// 32768 / 65536 = 150.
        /// </summary>
        public void DeltaHp(int attackType, int deltaHp, IAttacker giveto, bool dot)
        {
            if (deltaHp > 0)
            {
                //回血技能加成
                deltaHp += (int)(deltaHp * m_owner.spec.cure.Inner() / 65536L);
            }
            if(deltaHp != 0) m_owner.DeltaHp(deltaHp, giveto, attackType, dot);
        }

        /// <summary>
        /// Runs an instant effect. Every call triggers the owner's group spec first, even for types
        /// that have no case below.
        /// </summary>
        private void OnlyOnce(effect effect, IAttacker caster, IDelayCall skiImpl, int damage, int guid)
        {
            m_owner.TriggerGetBufSpec(effect.groupId);

            switch (effect.value.type)
            {
                case EffectType.HpMax:
                case EffectType.Shield:
                case EffectType.SkillSpeed:
                case EffectType.HpCur:
                case EffectType.HpLost:
                case EffectType.DefenseDamage:
                    this.DotLike(effect, caster, false);
                    break;
                case EffectType.Sputter:  //附带溅射
                    m_owner.Besputter(caster, effect, damage);
                    break;
                case EffectType.Summon:  //召唤
                    // Summon needs the cast position and direction from a _Cast2PosResult; without
                    // one, nothing is summoned.
                    _Cast2PosResult cp = skiImpl as _Cast2PosResult;
                    if (cp == null) return;

                    int summonId = effect.value.sparam[0];
                    int lifeTime = effect.value.sparam[1];
                    bool controled = effect.value.sparam[2] != 0;

                    // The lifetime is lengthened by lifeTime * summonLifeTime / 65536, truncated.
                    // subType 1 to 4 picks monster, npc, sprite or clone; any other subType
                    // summons nothing.
                    lifeTime += (int)((float)(lifeTime * m_owner.spec.summonLifeTime) / 65536f);
                    switch (effect.value.subType)
                    {
                        case 1:
                            m_owner.SummonMonster(summonId, cp.pos, cp.dir, lifeTime, controled);
                            break;
                        case 2:
                            m_owner.SummonNpc(summonId, cp.pos, cp.dir, lifeTime, controled);
                            break;
                        case 3:
                            m_owner.SummonSprite(summonId, cp.pos, cp.dir, lifeTime, controled);
                            break;
                        case 4:
                            m_owner.SummonClone(caster, lifeTime, controled, effect);
                            break;
                    }

                    break;
                case EffectType.FlashInto:  //闪现
                    m_owner.FlashInto(caster as FEDriveAIObj, effect);
                    break;
                case EffectType.Ligtening:  //雷电
                    m_owner.Lightening(caster, effect);
                    break;
                case EffectType.SoulChain:
                    m_owner.Chain(caster, effect, guid);
                    break;
                case EffectType.LifeCut:  //堕疾斩
                    m_owner.LifeCut(caster, effect);
                    break;
                case EffectType.Pull:  //牵引
                    m_owner.Pull(caster as FEDriveAIObj, effect);
                    break;
                case EffectType.Swallow:  //吞噬
                    m_owner.Swallow(caster as FEDriveAIObj, effect);
                    break;
                case EffectType.PhysicKillExplode:  //爆炸
                    m_owner.PhysicKillExplode(caster as FEDriveAIObj, effect);
                    break;
                case EffectType.Dispel:  //净化
                    this.Dispel(effect.value.sparam);
                    break;

                case EffectType.Jeer:  //嘲讽
                    m_owner.Jeer(effect);
                    break;
                case EffectType.Robbery:  //劫取
                    m_owner.Robbery(effect);
                    break;

                case EffectType.Rush:  //冲锋
                    m_owner.Rush(effect);
                    break;
                case EffectType.Back2City:  //传送回城
                    m_owner.Back2City(effect);
                    break;
            }
        }
        #endregion
    }
}
