/*
 * Flies a battle effect from a fixed start point toward a target entity's body socket, with or
 * without an arc. The target is looked up again every frame, so the effect follows a moving
 * target. While the target cannot be found, the effect is not updated. Initialize registers the
 * per-frame hook, and UnInitialize removes it and destroys the effect.
 */
using UnityEngine;
using garderel.cfg;
using Util;
using garderel.simulate;

namespace garderel
{
    public class SkillFlyPurchase : ISkillFly
    {
        FXControl fx;
        Vector3 from;
        EntityId targetId;
        float h = 1f;
        float m_duration;
        float m_time;
        bool m_curve;

        public void Initialize(Vector3 from, EntityId targetId, skill skillCfg, bool curve)
        {
            m_curve = curve;
            fx = FXControl.Create(GamePath.asset.fx.battle, skillCfg.flyDisplay.fx, false);
            this.from = from;
            this.targetId = targetId;
            IGameObj go = FightSceneManager.Inst().Find(targetId);
            if (go != null)
            {
                // Duration and arc height come from the distance to the target's root transform,
                // not to its body socket, which the effect actually flies to.
                float distance = (from - go.transform.position).magnitude;
                this.m_duration = distance / (skillCfg.flyDisplay.speed * 0.01f);
                this.h = distance;
            }
            else
            {
                // With no target, the flight lasts 0.001 s, so the first update with a found
                // target puts the effect straight onto it.
                this.m_duration = 0.001f;
            }
            this.m_time = Time.time;
            TimerManager.Inst().onFrameUpdate.Add(FrameUpdate);
            FrameUpdate();
        }

        public void UnInitialize()
        {
            TimerManager.Inst().onFrameUpdate.Rmv(FrameUpdate);
            if (fx)
            {
                FXControl.Destroy(fx);
                this.fx = null;
            }
        }

        public void FrameUpdate()
        {
            IGameObj go = FightSceneManager.Inst().Find(targetId);
            if (go != null)
            {
                Vector3 tmp = Vector3.zero;
                float progress = (Time.time - m_time) / m_duration;
                if (progress < 1f)
                {
                    tmp = Vector3.Lerp(from, go.socket.body.position, progress);
                    if (m_curve)
                    {
                        // Same arc as SkillFlyCurve: the lift peaks at h/2 halfway through.
                        tmp.y += 2f * h * (progress - progress * progress);
                    }
                }
                else
                {
                    tmp = go.socket.body.position;
                }

                if (!fx.gameObject.activeSelf)
                {
                    fx.Play(tmp);
                }
                else
                {
                    fx.transform.position = tmp;
                }
                if (progress < 1f)
                {
                    // The facing is set horizontally toward the target only while in flight. After
                    // arrival, the last rotation is kept.
                    Vector3 forward = go.socket.body.position - from;
                    forward.y = 0;
                    fx.transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
                }
            }
        }
    }
}
