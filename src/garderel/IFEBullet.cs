/*
 * Runs projectiles step by step in lockstep. IFEBullet holds the room, the caster id and the skill
 * config. FEBulletNormal adds a moving shape. Each step it advances the shape, gathers the targets
 * inside it and hands them to a _Cast2TargetResult on the caster. This repeats until the caster is
 * gone or the flight time is used up, and then the room removes the bullet.
 */
namespace garderel
{
    using garderel.cfg;
    using System.Collections.Generic;
    using Util;
    using garderel.simulate;
    public abstract class IFEBullet : AutoRelease
    {
        protected IFEBattle m_room;
        protected EntityId m_owner;
        protected skill m_skiCfg;
        protected IBOW m_bow;
        protected List<EntityId> m_totals = new List<EntityId>();
        protected int m_timeMs;

        public abstract void OnLockStepUpdate(int deltaMs);

        #region Public Property
        public IFEBattle room { get { return m_room; } }
        public skill physicCfg { get { return m_skiCfg; } }
        public int timeMs { get { return m_timeMs; } }
        #endregion

        protected IFEBullet() { }

        #region Inner Implementation
        public static bool IsBOW(skill skiCfg)
        {
            return false;   //现在不需要BOW
        }

        protected virtual void Initialize(FEDriveAIObj caster, skill skiCfg)
        {
            m_room = caster.room;
            // Keeps the caster's id rather than the object; each step looks the caster up in the
            // room again.
            m_owner = caster.eId;
            m_skiCfg = skiCfg;
            m_timeMs = 0;
            m_totals.Clear();
        }
        #endregion
    }

    public class FEBulletNormal : IFEBullet
    {
        protected int m_lifeMs;
        protected FEFixed m_delta;
        protected bool m_isPhysic;
        protected List<EntityId> m_targets = new List<EntityId>();

        public void Initialize(FEDriveAIObj caster, skill skiCfg, FEVector2D targetPos)
        {
            base.Initialize(caster, skiCfg);

            // Flight time is range over speed. Example: sparam[0] 1000 at speed 500 gives 1000 *
            // 1000 / 500 = 2000 ms.
            int lifeMs = skiCfg.target.sparam[0];   //争议
            // The floor of 100 is written into the skill config itself, so it stays for later uses
            // of that config.
            if (skiCfg.flyDisplay.speed < 100) skiCfg.flyDisplay.speed = 100;
            m_delta = FEFixed.New(IFEBattle.StepInterval * skiCfg.flyDisplay.speed, 100000);
            m_lifeMs = lifeMs * 1000 / skiCfg.flyDisplay.speed;

            m_isPhysic = caster.IsPhysic(skiCfg);

            m_bow = null;
            // Only the Circle and Rectangle scopes build a shape. The circle starts at the target
            // with radius 0. The rectangle starts at the caster, faces the target, and has width
            // sparam[1].
            switch ((int)skiCfg.target.scope)
            {
                case (int)skill.ScopeType.Circle:
                    m_bow = new CircleBOW(targetPos, 0, m_delta);
                    break;
                case (int)skill.ScopeType.Rectangle:
                    int width = skiCfg.target.sparam[1];
                    FEVector2D ownerPos = caster.GetPosition();
                    FEVector2D direction = targetPos - ownerPos;
                    m_bow = new RectBOW(ownerPos, m_delta, width, direction);
                    break;
            }

            m_timeMs = 0;
        }

        #region IRelease Implementation
        public override void UnInitialize()
        {
        }
        #endregion

        #region IRunnable Implementation
        public override void OnLockStepUpdate(int deltaMs)
        {
            // A negative m_timeMs holds the bullet back: it neither moves nor hits until the
            // accumulated time goes above zero.
            if (m_timeMs < 0)
            {
                m_timeMs += deltaMs;
                if (m_timeMs <= 0)
                {
                    return;
                }
                deltaMs = m_timeMs;
            }
            else
            {
                m_timeMs += deltaMs;
            }

            m_bow.Fly(m_delta);
            m_targets.Clear();
            // Targets are collected anew each step; this method keeps no record of earlier hits.
            m_room.FindBOWTargets(m_targets, null, m_bow, this.physicCfg);
            FEDriveAIObj owner = m_room.Find(m_owner);
            // The lifetime check comes after the target search, and a bullet removed this step
            // hits nothing.
            if (owner == null || m_timeMs >= m_lifeMs)
                m_room.RmvBullet(this);
            else
            {
                if (m_targets.Count > 0)
                    new _Cast2TargetResult(this.physicCfg, m_targets, m_isPhysic).Call(owner);
            }
        }
        #endregion
    }
}
