/*
 * Flies a battle effect from one fixed point to another along an arc, moving it each frame through
 * the timer's frame-update hook. Initialize registers the hook and places the effect at once.
 * UnInitialize must be called to remove the hook and destroy the effect.
 */
using UnityEngine;
using garderel.cfg;
using Util;

namespace garderel
{
    public class SkillFlyCurve : ISkillFly
    {
        FXControl fx;
        Vector3 from;
        Vector3 to;
        float h = 1f;
        float m_duration;
        float m_time;

        public void Initialize(Vector3 from, Vector3 to, skill skillCfg)
        {
            fx = FXControl.Create(GamePath.asset.fx.battle, skillCfg.flyDisplay.fx, false);
            this.from = from;
            this.to = to;
            float distance = (to - from).magnitude;
            // The arc height equals the straight-line distance.
            this.h = distance;
            // speed is scaled by 0.01. For example, distance 10 and speed 500 give 5 units per
            // second, so the flight takes 2 s.
            this.m_duration = distance / (skillCfg.flyDisplay.speed * 0.01f);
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

        private void FrameUpdate()
        {
            Vector3 tmp = Vector3.zero;
            float progress = (Time.time - m_time) / m_duration;
            if (progress < 1f)
            {
                tmp = Vector3.Lerp(from, to, progress);
                // The term 2h(p - p²) is 0 at both ends and peaks at p = 0.5 with h/2. With
                // distance 10, that lifts the middle of the flight 5 units.
                tmp.y += 2f * h * (progress - progress * progress);
            }
            else
            {
                tmp = to;
            }

            if (!fx.gameObject.activeSelf)
            {
                // An inactive effect is started with Play at the point; an active one is just
                // moved.
                fx.Play(tmp);
            }
            else
            {
                fx.transform.position = tmp;
            }
            fx.transform.forward = (to - from).normalized;
        }
    }
}
