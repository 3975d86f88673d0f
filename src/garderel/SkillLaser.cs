/*
 * Draws a lightning effect from a caster's attack socket to a target's body socket, taking both
 * entities' current positions every frame. The effect comes from the object pool and goes back to
 * it in UnInitialize, which also removes the per-frame hook.
 */
using garderel.cfg;
using Util;
using garderel.simulate;

namespace garderel
{
    public class SkillLaser : ISkillFly
    {
        UnityEngine.GameObject obj;
        global::Lightning m_lightning;
        skill m_physicCfg;
        EntityId m_casterId;
        EntityId m_targetId;

        public void Initialize(EntityId casterId, skill physicCfg, EntityId targetId)
        {
            this.m_casterId = casterId;
            this.m_physicCfg = physicCfg;
            this.m_targetId = targetId;
            this.obj = GameObjPool.Instance.CreateObjSync(GamePath.asset.fx.battle, m_physicCfg.flyDisplay.fx, true);
            this.m_lightning = obj.GetComponentInChildren<global::Lightning>();
            TimerManager.Inst().onFrameUpdate.Add(FrameUpdate);
            FrameUpdate();
            // The first draw is followed by ForceUpdate, so the bolt shows in its first frame.
            m_lightning.ForceUpdate();
        }

        public void UnInitialize()
        {
            TimerManager.Inst().onFrameUpdate.Rmv(FrameUpdate);
            if (obj)
            {
                GameObjPool.Instance.DestroyObj(obj);
                this.obj = null;
            }
        }

        private void FrameUpdate()
        {
            IGameObj cgo = FightSceneManager.Inst().Find(m_casterId);
            IGameObj tgo = FightSceneManager.Inst().Find(m_targetId);
            // If either entity cannot be found, the lightning keeps its last drawn endpoints.
            if (cgo != null && tgo != null)
            {
                m_lightning.Draw(cgo.socket.attack.position, tgo.socket.body.position);
            }
        }
    }
}
