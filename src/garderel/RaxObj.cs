/*
 * Building object on the static-object base. StuffRestore builds its model from the configured
 * skin, adds a 2D level badge and subscribes to client display notifications. Each display update
 * moves the badge to the foot socket's screen position. Each notification for this entity shows or
 * hides the badge by view, plays an effect when the level rose and swaps the badge sprite.
 * UnInitialize unsubscribes and releases the badge and the saved marker before the base cleanup.
 */
using UnityEngine;
using Util;

namespace garderel
{

    public class RaxObj : IStaticObj 
    {
        private int m_oldLv;

        private GameObject m_lv;
        private html.Sprite3D m_sprite3D;
        private cfg.obj.FOWGrade m_grade;
        private FOWSaveObj m_saveObj;

        /// <summary>
        /// The attached value held by the base is read as a FERax.
        /// </summary>
        public FERax attachValue => (FERax)o;

        public override cfg.obj.FOWGrade grade => m_grade;

        protected override void OnInitGo()
        {
        }

        protected override void OnUnInitGo()
        {
        }

        protected override void OnEnterView()
        {
        }

        protected override void OnLeaveView()
        {
            // Only Building-grade buildings leave a saved marker when they leave view; the marker is
            // created once and then reused.
            if (grade == cfg.obj.FOWGrade.Building)
            {
                if (m_saveObj == null)
                {
                    FightSceneManager.God().AddTarget(m_saveObj = new FOWSaveObj());
                }
                m_saveObj.Initialize(this, attachValue.attr.skin);
            }
        }

        public override void AddFx(bool summon)
        {
            // The summon flag is ignored; the effect is played once at the current position and
            // destroys itself.
            FXControl.Create(GamePath.asset.fx.battle, CSingleton<tab.effectResId>.Inst().Find(102029).res).PlayAutoDestroy(transform.position, TimeType.SyncTime);
        }

        public override void RmvFx()
        {
            FXControl.Create(GamePath.asset.fx.battle, CSingleton<tab.effectResId>.Inst().Find(102030).res).PlayAutoDestroy(transform.position, TimeType.SyncTime);
        }

        public override void Initialize(IObject value, bool isSummonOut, bool speedUpPlayVideo)
        {
            {
                // The grade override returns this configured grade, and it is set before base
                // initialization runs.
                var c = CSingleton<tab.obj>.Inst().Find(value.mId);
                // A second building grade was treated as the first; FOWGrade has only one
                // (Building), so the configured grade is kept.
                m_grade = c.fow.grade;
            }
            base.Initialize(value, isSummonOut, speedUpPlayVideo);
        }

        public override void UnInitialize()
        {
            // Unsubscribing first keeps notifications from reaching the badge while it is being
            // released.
            ClientNotify.obj.Rmv(OnClientDisplay);
            if (m_saveObj != null)
            {
                m_saveObj.SetDestroyed();
                m_saveObj = null;
            }
            if (m_lv)
            {
                Singleton<FightSceneManager>.Inst().Rmv2DArea(m_lv);
                m_lv = null;
            }
            base.UnInitialize();
        }

        protected override void StuffRestore()
        {
            base.StuffRestore();

            // Seeding m_oldLv with the current level means the first OnClientDisplay below sees no
            // rise, so no level-up effect plays on restore.
            m_oldLv = attachValue.attr.lv;
            CreateObj(attachValue.attr.skin);

            m_lv = Singleton<FightSceneManager>.Inst().Add2DArea("m_lv");
            if (m_lv)
            {
                m_sprite3D = m_lv.transform.GetComponentInChildren<html.Sprite3D>();
            }
            ClientNotify.obj.Add(OnClientDisplay);
            // Called once directly so the badge shows the current view state and level without
            // waiting for a notification.
            OnClientDisplay(attachValue, ClientDisplay.Update);
        }

        public override void OnDisplayUpdate(int deltaMs, bool speedUpPlayVideo)
        {
            // The update is skipped only when both the stored and the passed speed-up flags are
            // set.
            if (m_speedUpPlayVideo & speedUpPlayVideo) { return; }
            base.OnDisplayUpdate(deltaMs, speedUpPlayVideo);
            if (m_lv)
            {
                Vector2 pos;
                Framework.C3DWorldPosRectangleLocal(socket.foot.transform.position, out pos);
                m_lv.transform.position = pos;
            }
        }

        void OnClientDisplay(IObject value, ClientDisplay display)
        {
            if (entityId != value.eId || m_speedUpPlayVideo) { return; }
            {
                if (m_lv)
                {
                    // The badge is visible in every view state except OutsideView.
                    m_lv.transform.ShowHide(GetView() != ViewState.OutsideView);

                    if (entityId != value.eId) { return; }
                    if (attachValue.attr.lv > m_oldLv)
                    {
                        FXControl.Create(GamePath.asset.fx.battle, CSingleton<tab.effectResId>.Inst().Find(102032).res).PlayAutoDestroy(socket.body, TimeType.SyncTime);
                    }
                    // Sprite names come from one '|'-separated config string indexed by level
                    // minus one, so level 3 takes the third name. A rise from 2 to 3 also plays
                    // the level-up effect at the body socket above.
                    var a = CSingleton<tab.effectResId>.Inst().Find(103014).res.Split('|');
                    m_sprite3D.sprite = SpritesManager.Inst().Find(a[attachValue.attr.lv - 1]);

                    m_oldLv = attachValue.attr.lv;
                }
            }
        }
    }
}
