/*
 * Base for attackable units shown in the scene: ties a display object to its simulation object,
 * places it from the simulated position and direction, and manages its fog-of-war role. Initialize
 * restores the unit at once unless speed-up playback is on; in that case OnDisplayUpdate restores
 * it when the first non-speed-up update arrives. StuffRestore registers enemy units with GodObj as
 * view targets or, for the Bastion grade, forces their area visible. UnInitialize removes the
 * targets it registered, and SetView moves the model between layers and raises the enter and leave
 * hooks.
 */
using config;
using garderel.tab;
using UnityEngine;

namespace garderel
{
    public abstract class IAttackObj : IGameObj, IFOWViewObj
    {
        IObject m_value;
        ViewState m_view;
        protected bool m_speedUpPlayVideo;
        public IObject o { get { return m_value; } }
        public Vector3 position { get { return transform.position; } }
        public Camp __camp { get { return m_value.__camp; } }
		
		public abstract cfg.obj.FOWGrade grade { get; }
		
        public virtual void Initialize(IObject value, bool isSummonOut, bool speedUpPlayVideo)
        {
            this.Initialize(value.eId, CSingleton<tab.obj>.Inst().Find(value.mId).name, 8);
            this.m_value = value;

            // AddFx plays only on this immediate path; a restore delayed by speed-up does not play
            // it.
            if (!(m_speedUpPlayVideo = speedUpPlayVideo))
            {
                StuffRestore();
                AddFx(isSummonOut);
            }
        }
        public override void UnInitialize()
        {
            RmvFx();

            if (m_value.__camp != FightSceneManager.Me().__camp && cfg.obj.FOWGrade.Bastion != grade)
            {
                FightSceneManager.God().RmvTarget(this);
            }
            base.UnInitialize();
        }

        public abstract void AddFx(bool summon);
        public abstract void RmvFx();

        protected virtual void StuffRestore()
        {
            FEVector2D pos = m_value.GetPosition();
            FEVector2D dir = m_value.GetDirection();
            transform.position = new Vector3((float)pos.x, 0, (float)pos.y);
            transform.rotation = Quaternion.LookRotation(new Vector3((float)dir.x, 0, (float)dir.y), Vector3.up);

            AttackScript script = root.GetComponent<AttackScript>();
            // Reuses an AttackScript already on the root rather than adding a second one.
            if (!script) script = root.AddComponent<AttackScript>();
            script.o = this;

            // Reset to None so that the SetView below always applies and does not raise
            // OnEnterView for the first placement.
            m_view = ViewState.None;
            if (m_value.__camp != FightSceneManager.Me().__camp)
            {
                if (cfg.obj.FOWGrade.Bastion != grade)
                {
                    FightSceneManager.God().AddTarget(this);
                    SetView(FightSceneManager.God().CheckView(this));
                }
                else
                {
                    // Bastion enemies are not targets; instead, a shape 0, radius 2 field around
                    // their grid cell is queued for forced visibility.
                    fow.FOWFieldData forceRefresh = new fow.FOWFieldData()
                    {
                        center = GetWorldGrid(position),
                        shape = 0,
                        radius = 2
                    };
                    FightSceneManager.God().ForceView(forceRefresh);
                }
            }
        }

        public virtual void OnDisplayUpdate(int deltaMs, bool speedUpPlayVideo)
        {
            if (true == m_speedUpPlayVideo && false == speedUpPlayVideo)
            {
                m_speedUpPlayVideo = false;
                StuffRestore();
            }
        }
        protected Grid GetWorldGrid(Vector3 position)
        {
            int x;
            int z;
            // Shifts the map so that its corner is 0, then divides by the fog cell size: with map
            // width 100 and delta 2, x = -50 gives cell 0 and x = 10 gives cell 30.
            x = (int)Mathf.RoundToInt((position.x + m_value.room.smap.size.x * 0.5f) / fow.FogOfWarEffect.Instance.delta);
            z = (int)Mathf.RoundToInt((position.z + m_value.room.smap.size.y * 0.5f) / fow.FogOfWarEffect.Instance.delta);
            return new Grid(x, z);
        }

        public ViewState GetView()
        {
            return m_view;
        }

        public void SetView(ViewState view)
        {
            if (m_view == view) { return; }

            #region 检查
            switch (view)
            {
                case ViewState.InsideView:
                    transform.SetLayerRecursively(8);
                    // Layer 8 inside view, 25 outside. Entering raises OnEnterView only when a
                    // state was already set, and leaving raises OnLeaveView only when the unit was
                    // inside.
                    if (m_view != ViewState.None)
                    {
                        this.OnEnterView();
                    }
                    break;
                case ViewState.OutsideView:
                    transform.SetLayerRecursively(25);
                    if (m_view == ViewState.InsideView)
                    {
                        this.OnLeaveView();
                    }
                    break;
                default:
                    break;
            }
            #endregion

            m_view = view;
        }
        protected abstract void OnEnterView();
        protected abstract void OnLeaveView();
    }
}
