/*
 * Base for room objects that cast skills. It holds a common cooldown, a queue of delayed calls
 * that OnLockStepUpdate drains each tick, and the talent ids whose effects GetAttr folds into an
 * attribute list. CastToPosition starts the cooldown and tells the client. It then either spawns a
 * bullet or schedules the skill's result after cast, flight and hit time. ValidAttack is the
 * shared filter that decides which objects a skill or glory may affect.
 */
using System;
using System.Collections.Generic;
using garderel.cfg;
using garderel.simulate;

namespace garderel
{
    public abstract class IAttacker : IObject, ILockStepUpdate
    {
        public abstract int atk { get; }
        public abstract IFEPlayer GetDropOwner();
        public abstract bool IsPhysic(garderel.cfg.skill skiCfg);
        public abstract IList<attrTemplate._skidef> GetExtraSkiDefs();
        internal abstract void ToEveryTarget(garderel.cfg.skill skillCfg, List<EntityId> targets, bool isPhysic, IDelayCall skiImpl = null);

        /// <summary>
        /// Queue of calls due at an absolute room time. It belongs to one attacker, which is passed
        /// to each callback.
        /// </summary>
        public class DelayProcImpl
        {
            class DelayProc
            {
                public long callAt;
                public IDelayCall callback;
            }

            private IAttacker m_owner;
            LinkedList<DelayProc> m_delayProc = new LinkedList<DelayProc>();

            public DelayProcImpl(IAttacker owner)
            {
                m_owner = owner;
            }

            /// <summary>
            /// A delay of 0 or less runs the call at once, inside this method. Otherwise the call
            /// is stored with callAt = room.timeMs + delay; for example, delay 500 at time 1000 is
            /// due at 1500.
            /// </summary>
            public void AddDelayProc(int delay, IDelayCall action)
            {
                if (delay > 0)
                {
                    m_delayProc.AddLast(new DelayProc
                    {
                        callAt = delay + m_owner.room.timeMs,
                        callback = action
                    });
                }
                else
                {
                    action.Call(m_owner);
                }
            }

            public void Clear()
            {
                m_delayProc.Clear();
            }

            /// <summary>
            /// Fires every entry whose callAt has been reached and removes each one after its call.
            /// Entries fire in the order they were added, not by callAt. Next is read first, so
            /// removing the fired node does not break the walk. An entry added during a callback
            /// has callAt past the current time and waits for a later run.
            /// </summary>
            public void Run(int deltaMs)
            {
                var node = m_delayProc.First;
                while (node != null)
                {
                    var tmp = node;
                    node = node.Next;
                    if (m_owner.room.timeMs >= tmp.Value.callAt)
                    {
                        tmp.Value.callback.Call(m_owner);

                        m_delayProc.Remove(tmp);
                    }
                }
            }
        }

        protected DelayProcImpl m_delayProc = null;

        protected int m_comCoolDownAt;

        public List<int> talentIds = new List<int>();

        /// <summary>
        /// The queue is created once per object; Initialize only empties it.
        /// </summary>
        public IAttacker()
        {
            m_delayProc = new DelayProcImpl(this);
        }

        /// <summary>
        /// Resets cooldown, queued calls and talents, so a reinitialized object starts with none of
        /// its earlier state.
        /// </summary>
        protected override void Initialize(IFEBattle room, long uId, int zone)
        {
            base.Initialize(room, uId, zone);

            m_comCoolDownAt = 0;
            m_delayProc.Clear();
            talentIds.Clear();
        }

        public bool IsAttacking()
        {
            // True while the common cooldown set by CastToPosition has not yet run out.
            return room.timeMs < m_comCoolDownAt;
        }

        public IFEPlayer Enemy
        {
            get
            {
                // Returns the first player of another camp; Array.Find gives null when there is
                // none.
                return Array.Find(room.players, (it) => it.camp != camp);
            }
        }

        public static bool ValidAttack(garderel.cfg.skill skillCfg, IAttacker caster, FEDriveAIObj target)
        {
            return ValidAttack(skillCfg.targetType, skillCfg.type, caster, target);
        }

        /// <summary>
        /// The target must be alive, not frozen or quit, match the target type and share the
        /// caster's zone unless the caster's zone is -1. The passive MASK bit is masked off; Inc hits
        /// allies, Dec hits enemies, and any other type hits nothing.
        /// </summary>
        public static bool ValidAttack(cfg._targetType targetType, garderel.cfg.skill.Type type, IAttacker caster, FEDriveAIObj target)
        {
            if (target.AllNotExist(PlayerState.Freeze | PlayerState.Dead | PlayerState.DeadNow)
                && target.entity.Satisfy(targetType)
                && (caster.zone == -1 || caster.zone == target.zone))
            {
                switch (type & ~cfg.skill.Type.MASK)
                {
                    case garderel.cfg.skill.Type.Inc:
                        return caster.camp == target.camp;
                    case garderel.cfg.skill.Type.Dec:
                        return caster.camp != target.camp;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Advances the delay queue, whose due calls are judged by room.timeMs.
        /// </summary>
        public virtual void OnLockStepUpdate(int deltaMs)
        {
            m_delayProc.Run(deltaMs);
        }

        /// <summary>
        /// Folds the effects of every talent in talentIds into summonAttr through SummonAttr.
        /// </summary>
        public void GetAttr(List<EffAttr> summonAttr)
        {
            for (int i = 0; i < talentIds.Count; i++)
            {
                var tl = tab.talent.Inst().Find(talentIds[i]);
                SummonAttr(summonAttr, tl.effects);
            }
        }

        /// <summary>
        /// Merges each effect into the entry with the same type and a valueType equal to the
        /// effect's subType, adding sparam[0]. For example, an entry (type 3, valueType 1, value
        /// 10) plus an effect (3, 1, sparam[0] 5) ends at value 15. An unmatched effect becomes a
        /// new entry with both param and valueType set to subType.
        /// </summary>
        public void SummonAttr(List<EffAttr> summonAttr, IList<cfg._effValue> effects)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                var eff = effects[i];
                var index = summonAttr.FindIndex(it => it.type == eff.type && it.valueType == eff.subType);
                if (index >= 0)
                {
                    var v = summonAttr[index];
                    v.value += eff.sparam[0];
                    // Writing the element back keeps the change when EffAttr is a value type,
                    // since the list indexer then hands out a copy.
                    summonAttr[index] = v;
                }
                else
                {
                    var ss = new EffAttr()
                    {
                        type = eff.type,
                        param = eff.subType,
                        valueType = eff.subType,
                        value = eff.sparam[0]
                    };
                    summonAttr.Add(ss);
                }
            }
        }

        internal void CastToPosition(cfg.skill skillCfg, FEVector2D pos)
        {
            // Without a direction, the cast faces FEVector2D.up.
            CastToPosition(skillCfg, pos, FEVector2D.up);
        }

        internal void CastToPosition(cfg.skill skiCfg, FEVector2D pos, FEVector2D dir)
        {
            // The cooldown starts at cast time, before any bullet or delayed hit takes effect.
            m_comCoolDownAt = room.timeMs + skiCfg.commonCD;

            if (ClientNotify.onSkillCast != null)
            {
                ClientNotify.onSkillCast.Cast2Position(eId, skiCfg, pos);
            }

            if (IFEBullet.IsBOW(skiCfg))
            {
                var bullet = room.Alloc<FEBulletNormal>();
                // The as cast passes null when this attacker is not an FEDriveAIObj.
                bullet.Initialize(this as FEDriveAIObj, skiCfg, pos);
                room.AddBullet(bullet);
            }
            else
            {
                int flyMs = 0;
                // Flight time is added only when the skill has a flight effect; otherwise flyMs
                // stays 0.
                if (!String.IsNullOrEmpty(skiCfg.flyDisplay.fx))
                    flyMs = (int)((pos - GetPosition()).magnitude * FEFixed.New(100000, skiCfg.flyDisplay.speed));//飞行速度 飞行时间
                // The result lands once cast, flight and hit times have all passed. A total of 0
                // makes it apply immediately through AddDelayProc.
                int delay = skiCfg.castLife.logicMs + flyMs + skiCfg.hitLife.logicMs;

                AddDelayProc(delay, new _Cast2PosResult(skiCfg, pos, dir, IsPhysic(skiCfg)));
            }
        }

        public void AddDelayProc(int delay, IDelayCall action)
        {
            m_delayProc.AddDelayProc(delay, action);
        }
    }
}
