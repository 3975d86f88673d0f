/*
 * Turns a resolved skill hit into delayed damage. _Cast2PosResult finds targets around a point, or
 * for Physic2Ski schedules further casts at that point. _Cast2TargetResult starts from a given
 * target list. Both notify the client when ClientNotify.onSkillCast is set and queue a _HurtResult
 * after hitLife.logicMs. That _HurtResult later passes the config, target list and physic flag to
 * the owner's ToEveryTarget.
 */
namespace garderel
{
    using System.Collections.Generic;
    using Util;
    using garderel.cfg;
    using garderel.simulate;

    internal class _Cast2PosResult : _HitResult, IDelayCall
    {
        private skill m_skiCfg;
        private bool m_isPhysic;
        public FEVector2D pos;
        public FEVector2D dir;
        public int cmRadius;
        private List<EntityId> m_targets = new List<EntityId>();

        public skill skiCfg { get { return m_skiCfg; } }
        public List<EntityId> targets { get { return m_targets; } }
        public bool isPhysic { get { return m_isPhysic; } }

        public _Cast2PosResult(skill skiCfg, FEVector2D targetPos, FEVector2D targetDir, bool isPhysic)
        {
            m_skiCfg = skiCfg;
            // Radius in cm for area casts; for Physic2Ski, sparam[0] holds the gap between casts
            // instead.
            cmRadius = skiCfg.target.sparam[0];
            pos = targetPos;
            dir = targetDir;
            this.m_isPhysic = isPhysic;
        }

        public void Call(IAttacker owner)
        {
            // For Physic2Ski, sparam[0] is the gap between follow-up casts and each later entry is a
            // skill id cast at the same spot. Example: hitLife 300 with sparam [200, a, b, c]
            // schedules a, b, c at 300, 500 and 700. The target list is still empty when this
            // notification is sent.
            if (skiCfg.target.scope == skill.ScopeType.Physic2Ski)
            {
                if (ClientNotify.onSkillCast != null)
                {
                    ClientNotify.onSkillCast.HitPosition(owner, this.skiCfg, pos, m_targets);
                }

                int milliSeconds = skiCfg.target.sparam[0];
                for (int n = 1; n < skiCfg.target.sparam.Length; ++n)
                {
                    int physic = skiCfg.target.sparam[n];

                    skill skiCfg1 = CSingleton<tab.skill>.Inst().Find(physic);

                    int lifeMs = this.skiCfg.hitLife.logicMs + (n - 1) * milliSeconds;
                    owner.AddDelayProc(lifeMs, new _Cast2PosResult(skiCfg1, pos, dir, m_isPhysic));
                }
            }
            else
            {
                // The list filled here is read later by the queued _HurtResult through targets.
                owner.room.FindTargets(m_targets, owner, skiCfg, pos);
                if (ClientNotify.onSkillCast != null)
                {
                    ClientNotify.onSkillCast.HitPosition(owner, this.skiCfg, pos, m_targets);
                }

                owner.AddDelayProc(this.skiCfg.hitLife.logicMs, new _HurtResult(this));
            }
        }
    }

    internal class _Cast2TargetResult : _HitResult, IDelayCall
    {
        private skill m_skiCfg;
        private bool m_isPhysic;
        private List<EntityId> m_targets = new List<EntityId>();

        public skill skiCfg { get { return m_skiCfg; } }
        public List<EntityId> targets { get { return m_targets; } }
        public bool isPhysic { get { return m_isPhysic; } }

        public _Cast2TargetResult(skill skiCfg, IList<EntityId> targets, bool isPhysic)
        {
            m_skiCfg = skiCfg;
            // Copies the targets, so the caller may reuse its list; FEBulletNormal clears its own
            // list every step.
            m_targets.AddRange(targets);
            m_isPhysic = isPhysic;
        }

        public void Call(IAttacker owner)
        {
            if (ClientNotify.onSkillCast != null)
            {
                ClientNotify.onSkillCast.HitTargets(owner, this.skiCfg, m_targets);
            }
            owner.AddDelayProc(this.skiCfg.hitLife.logicMs, new _HurtResult(this));
        }
    }

    internal class _HurtResult : IDelayCall
    {
        /// <summary>
        /// The hit is held by reference and read only when Call runs, so changes to its target list
        /// made after queueing are seen.
        /// </summary>
        private _HitResult hitResult;
        public _HurtResult(_HitResult hitResult)
        {
            this.hitResult = hitResult;
        }
        public void Call(IAttacker owner)
        {
            owner.ToEveryTarget(this.hitResult.skiCfg, hitResult.targets, this.hitResult.isPhysic, hitResult);
        }
    }
}
