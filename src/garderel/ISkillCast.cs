/*
 * Sets out how skill activity is reported. Casts are reported against targets or a point, hits
 * against resolved targets, and each damage event with its AttackResultType. Chain hits, gate
 * passes and pulls have their own calls.
 */
using garderel.cfg;
using System.Collections.Generic;
using garderel.simulate;

namespace garderel
{
    /// <summary>
    /// 技能向客户端广播
    /// </summary>
    public interface ISkillCast
    {
        /// <summary>
        /// The cast calls name the caster only by EntityId, while the hit calls below take the live
        /// IAttacker.
        /// </summary>
        void Cast2Targets(EntityId caster, skill skillCfg, IList<EntityId> targets);
        void Cast2Position(EntityId caster, skill skillCfg, FEVector2D targetPos);

        void HitTargets(IAttacker caster, skill skillCfg, IList<EntityId> targets);
        /// <summary>
        /// A position hit carries both the impact point and the entities it affected.
        /// </summary>
        void HitPosition(IAttacker caster, skill skillCfg, FEVector2D targetPos, IList<EntityId> targets);

        /// <summary>
        /// The damage is reported alongside its outcome type, so a Miss or DamageBlock can still
        /// pass a damage value.
        /// </summary>
        void GetHurt(EntityId caster, EntityId target, AttackResultType resultType, int damage);

        /// <summary>
        /// Chain hits are tied to an effect config rather than a skill config and name no caster.
        /// </summary>
        void ChainHit(effect skillCfg, IList<EntityId> targets);

        void PassGate(FEDriveAIObj target);
        /// <summary>
        /// PullBegin and PullEnd bracket one pull. Only the start carries the destination and the
        /// effect that caused it.
        /// </summary>
        void PullBegin(EntityId caster, EntityId target, FEVector2D targetPos, effect eff);
        void PullEnd(EntityId caster, EntityId target);
    }
}
