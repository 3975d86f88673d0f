/*
 * Presents one simulated unit in the scene. It builds and rebuilds the model, plays animation,
 * effects and sounds, and smooths the model toward the simulation's predicted position. It also
 * runs pull movement, shows a timed health bar and, for the local player's camp, feeds a vision
 * field into the fog of war. Initialize picks the grade before the base class runs StuffRestore,
 * which subscribes to client notifications and buff and glory listeners; UnInitialize undoes those
 * subscriptions only when they were made. ClientDisplay notifications and the per-frame
 * OnDisplayUpdate drive most changes, and DisplayAnim picks the body animation from the stored
 * move, wait and state values.
 */
using System.Collections;
using System.Collections.Generic;
using config;
using garderel;
using garderel.tab;
using UnityEngine;
using garderel.simulate;

namespace garderel
{
    public class DriveAIObj : IAttackObj, fow.IFOWAgent
    {
        /// <summary>
        /// Shared by every instance and made once, on the first Initialize that finds it missing.
        /// m_sneak replaces the materials of own-camp sneaking units, and m_unreal, a white
        /// material at 0.2 alpha, replaces those of units in the Unreal state.
        /// </summary>
        static Material m_sneak;
        static Material m_unreal;
        Data m_data;
        PlayerState m_state;
        MoveType m_moveType;
        bool m_isWait;
        /// <summary>
        /// Milliseconds of survival time: reset from the simulation in StuffRestore, advanced by
        /// deltaMs each update, and used as the clock for position prediction and pull progress.
        /// </summary>
        int m_passedTime;
        GameObject m_shield;
        GameObject m_bloodObj;
        GameObject m_campObj;
        Transform bloodBar;
        /// <summary>
        /// timeSync value after which the health bar hides; set to 5000 past the latest visible HP
        /// drop.
        /// </summary>
        int m_bloodHideMs;
        /// <summary>
        /// Last level and HP seen, kept to detect a level-up (which plays an effect) and an HP drop
        /// (which shows the health bar).
        /// </summary>
        int m_oldLv;
        int m_oldHp;
        cfg.obj.FOWGrade m_grade;
        BuffDisplayer m_buffDisplayer = new BuffDisplayer();
        GloryDisplayer m_gloryDisplayer = new GloryDisplayer();
        Animation m_animation;
        PullValue m_pullValue;
        fow.FOWFieldData m_fowFieldData;
        static readonly string bastionHit = "cj_shuijin_hit";
        /// <summary>
        /// Shield clip names indexed by OnBastion; the last one is played when the tower model is
        /// first set up.
        /// </summary>
        static readonly string[] dun = { "dun_1-0", "dun_2-1", "dun_3-2", "dun_4-3", "dun_4-4" };
        /// <summary>
        /// Set in Initialize for FEMonster towers; selects the Bastion grade, the shield animation
        /// and the tower hit effect.
        /// </summary>
        bool m_isTower;

		/// <summary>
		/// Bastion for towers, Normal otherwise. The base class reads it to decide whether an enemy
		/// unit becomes a fog-of-war target or only forces its area visible.
		/// </summary>
		public override cfg.obj.FOWGrade grade
		{
			get { return m_grade; }
		}

        /// <summary>
        /// Typed view of the base's simulation object; the explicit cast throws if that object is
        /// not an FEDriveAIObj.
        /// </summary>
        public FEDriveAIObj value
        {
            get
            {
                return (FEDriveAIObj)this.o;
            }
        }
        /// <summary>
        /// Plays the configured summon or born effect once at the current position; an empty name
        /// plays nothing.
        /// </summary>
        public override void AddFx(bool summon)
        {
            var cfgHero = CSingleton<obj>.Inst().Find(o.mId);
            string resfx = summon ? cfgHero.fx.summon : cfgHero.fx.born;
            if (string.IsNullOrEmpty(resfx)==false)
            {
                var fx = FXControl.Create(GamePath.asset.fx.battle, resfx);
                fx.PlayAutoDestroy(transform.position, Util.TimeType.SyncTime);
            }
        }
        public override void RmvFx()
        {
        }

        public override void Initialize(IObject o, bool isSummonOut, bool speedUpPlayVideo)
        {
            if (!m_sneak)
            {
                m_sneak = Singleton<BundleManager>.Inst().LoadSync<Material>(GamePath.asset.fx.mat, "beifaguang_5" + EX.MAT);
            }

            if (!m_unreal)
            {
                m_unreal = new Material(RenderManager.shader.unreal);
                m_unreal.color = new Color(1f, 1f, 1f, 0.2f);
            }

            FEMonster monster = o as FEMonster;
            m_isTower = monster!=null && monster.isTower;
            // The grade must be set before base.Initialize, because that call can run
            // StuffRestore, which reads grade to register the unit in the fog of war.
            m_grade = m_isTower ? cfg.obj.FOWGrade.Bastion : cfg.obj.FOWGrade.Normal;
            base.Initialize(o, isSummonOut, speedUpPlayVideo);
        }

        public override void UnInitialize()
        {
            if (m_bloodObj)
            {
                FightSceneManager.Inst().Rmv2DArea(m_bloodObj);
                m_bloodObj = null;
            }

            if (m_campObj)
            {
                GameObjPool.Inst().DestroyObj(m_campObj);
                m_campObj = null;
            }

            // The health bar and camp marker above are released even in speed-up mode. The pull,
            // notifications, shield and listeners here were set up only by StuffRestore, which
            // runs only when speed-up is off, so they are torn down under the same condition.
            if (!m_speedUpPlayVideo)
            {
                m_moveType = MoveType.Stand;
                m_isWait = false;
                // Ends any pull as interrupted, so its effect is destroyed without snapping the
                // transform.
                m_pullValue.End(true, transform);

                ClientNotify.bastion.Rmv(OnBastion);
                FightSceneManager.God().RmvPeople(this);
                GameObjPool.Inst().DestroyObj(m_shield);
                ClientNotify.obj.Rmv(OnClientDisplay);
                value.buff.listeners.Rmv(m_buffDisplayer);
                value.glory.listeners.Rmv(m_gloryDisplayer);

                m_buffDisplayer.OnClear();
            }
            base.UnInitialize();
        }

        protected override void StuffRestore()
        {
            base.StuffRestore();
            // Restore takes the current simulation values so that the next HP or level comparison
            // does not treat existing values as changes.
            m_passedTime = value.GetSurvivalTime();
            m_oldLv = value.attr.lv;
            m_oldHp = value.data.hp.current;
            m_bloodHideMs = 0;
            m_moveType = MoveType.Stand;
            m_isWait = false;
            m_pullValue.End(true, transform);

            // One pooled shield object per restore, shown or hidden by the Update display and
            // destroyed in UnInitialize.
            m_shield = GameObjPool.Inst().CreateObjSync(GamePath.asset.fx.battle, CSingleton<effectResId>.Inst().Find(102037).res);
            ClientNotify.obj.Add(OnClientDisplay);
            ClientNotify.bastion.Add(OnBastion);
            // Morph builds the model and Update then applies shield, level and state
            // visuals; the shield object must exist before these calls.
            OnClientDisplay(o, ClientDisplay.Morph);
            OnClientDisplay(o, ClientDisplay.Update);

            value.buff.listeners.Add(m_buffDisplayer);
            value.glory.listeners.Add(m_gloryDisplayer);
            // Units of the local camp get one health-bar prefab and others a different one; the
            // bar starts hidden and appears only after damage.
            m_bloodObj = FightSceneManager.Inst().Add2DArea(FightSceneManager.Me().__camp == value.__camp ? "m_blood03" : "m_blood04");
            if (m_bloodObj)
            {
                m_bloodObj.transform.Hide(false);
                bloodBar = m_bloodObj.transform.Find("bar");
            }

            if (m_isTower)
            {
                // The shield is the tower model's "dun" child; a model without one (the engine
                // stand-in's blank placeholders) shows no shield.
                var dunObj = m_obj.transform.Find("dun");
                m_animation = dunObj ? dunObj.GetComponent<Animation>() : null;
                // Starts on the last clip; OnBastion later picks the clip from the count of
                // destroyed towers.
                if (m_animation) m_animation.Play(dun[dun.Length-1]);
            }
            // Only units of the local camp act as viewers. The forced update publishes their field
            // at once, and AddPeople lets GodObj test enemy targets against them.
            if (value.__camp == FightSceneManager.Me().__camp)
            {
                UpdateFOW(true);
                FightSceneManager.God().AddPeople(this);
            }
        }
        /// <summary>
        /// Runs when the model object is built: binds the buff and glory displayers to the new
        /// sockets and replays what is already active.
        /// </summary>
        protected override void OnInitGo()
        {
            m_buffDisplayer.BindSocket(socket, null);
            m_gloryDisplayer.BindSocket(socket, null);
            foreach (Buffs.Buff it in value.buff.buffs)
            {
                // Only buffs whose elapsed time has reached their activation delay are shown; a
                // buff still in its delay is skipped here.
                if (it.timeMs >= it.eff.delayActive)
                {
                    m_buffDisplayer.OnAdd(it.eff);
                }
            }

            for (int i = 0; i < value.glory.glories.Count; ++i)
            {
                m_gloryDisplayer.OnAdd(value.glory.glories[i].glory);
            }

            for (int i = 0; i < value.entity.talentIds.Count; ++i)
            {
                int tId = value.entity.talentIds[i];
                var cfg = CSingleton<talent>.Inst().Find(tId);
                // Talents without an fx name are skipped; the others play on their configured
                // socket.
                if (!string.IsNullOrEmpty(cfg.fx))
                {
                    FXControl.Create(GamePath.asset.fx.battle, cfg.fx).Play(socket.GetSocket(cfg.socket));
                }
            }

            // Only player units get a camp marker, and it is made once. The local player's own
            // unit, allies of the local camp and enemies each use a different effect id.
            if (m_entityId.type == Obj3DType.Player && !m_campObj)
            {
                int campEffectId = 0;
                if (value.owner == FightSceneManager.Me().eId)
                {
                    campEffectId = 102028;
                }
                else if (value.camp == FightSceneManager.Me().camp)
                {
                    campEffectId = 102026;
                }
                else
                {
                    campEffectId = 102027;
                }
                m_campObj = GameObjPool.Inst().CreateObjSync(GamePath.asset.fx.battle, CSingleton<effectResId>.Inst().Find(campEffectId).res);
                m_campObj.transform.Show(transform);
            }
        }
        protected override void OnUnInitGo()
        {
            m_buffDisplayer.OnClear();
            m_gloryDisplayer.OnClear();

            if (m_campObj)
            {
                // Detaches the camp marker from the model being torn down; it stays in m_campObj
                // and goes back to the pool in UnInitialize.
                m_campObj.transform.parent = null;
            }
            m_pullValue.End(true, transform);
        }
        protected override void OnEnterView()
        {
        }
        protected override void OnLeaveView()
        {
        }

        /// <summary>
        /// Reacts to bastion notifications for this unit only. The clip index is the
        /// destroyed-tower count clamped to the array: 0 plays dun[0], 2 plays dun[2] and 7 plays
        /// dun[4].
        /// </summary>
        void OnBastion(FEMonster bastion)
        {
            if(this.entityId == bastion.eId)
            {
                int dunIndex = Mathf.Clamp(bastion.destroyTowers.Count, 0, dun.Length - 1);
                if (m_animation) m_animation.Play(dun[dunIndex]);
            }
        }
        protected void OnClientDisplay(IObject o, ClientDisplay display)
        {
            // Notifications arrive for every object, so those for other entities, and all of them
            // during speed-up playback, are ignored.
            if (this.entityId != o.eId || m_speedUpPlayVideo)
            {
                return;
            }

            switch (display)
            {
                case ClientDisplay.Morph:
                    m_skinAnim.Stop();
                    // The shield is detached before CreateObj rebuilds the model and is reattached
                    // to the new body socket afterwards.
                    m_shield.transform.parent = null;
                    this.m_data = this.value.data;
                    this.m_state = PlayerState.Normal;
                    this.CreateObj(this.value.entity.info.skin, 0);
                    m_shield.transform.Show(socket.body);
                    DisplayAnim();
                    break;
                case ClientDisplay.Update:
                    {
                        // The shield stays visible only while the shield value is above zero.
                        m_shield.transform.ShowHide(value.data.shield > 0, false);
                        if (m_oldLv != value.attr.lv)
                        {
                            m_oldLv = value.attr.lv;
                            FXControl.Create(GamePath.asset.fx.battle, CSingleton<effectResId>.Inst().Find(102033).res).PlayAutoDestroy(socket.body, Util.TimeType.SyncTime);
                        }

                        // Check gets the new state, the last applied state and a mask. This branch
                        // covers every bit except Sneak and Unreal and only refreshes the
                        // animation.
                        if (FEDriveAIObj.Check(value.state, m_state, ~(PlayerState.Sneak | PlayerState.Unreal)))
                        {
                            m_state = value.state;
                            DisplayAnim();
                        }

                        if (FEDriveAIObj.Check(value.state, m_state, PlayerState.Sneak))
                        {
                            m_state = value.state;
                            // Allies of the local camp still see a sneaking unit, drawn with the
                            // sneak material; for other camps the whole model is hidden while any
                            // Sneak state remains.
                            if (value.camp == FightSceneManager.Me().camp)
                            {
                                if (value.AnyExist(PlayerState.Sneak))
                                {
                                    ReplaceAllMaterial(m_sneak);
                                }
                                else
                                {
                                    RestoreAllMaterial();
                                }
                            }
                            else
                            {
                                obj.transform.ShowHide(value.AllNotExist(PlayerState.Sneak), false);
                            }
                        }

                        if (FEDriveAIObj.Check(value.state, m_state, PlayerState.Unreal))
                        {
                            m_state = value.state;
                            if (value.AnyExist(PlayerState.Unreal))
                            {
                                ReplaceAllMaterial(m_unreal);
                            }
                            else
                            {
                                RestoreAllMaterial();
                            }
                        }
                    }
                    break;
                case ClientDisplay.ObjMoving:
                    m_moveType = MoveType.Move;
                    // IsWait is read at the start of the move; OnDisplayUpdate keeps it current
                    // while the move lasts.
                    m_isWait = value.IsWait();
                    DisplayAnim();
                    break;
                case ClientDisplay.ObjStand:
                    m_moveType = MoveType.Stand;
                    m_isWait = false;
                    DisplayAnim();
                    break;
                case ClientDisplay.SetPosition:
                    {
                        // Snaps straight to the simulation position and direction with no
                        // smoothing; the simulation's y becomes the scene's z.
                        FEVector2D pos = value.GetPosition();
                        FEVector2D dir = value.GetDirection();
                        this.transform.position = new Vector3((float)pos.x, 0, (float)pos.y);
                        this.transform.rotation = Quaternion.LookRotation(new Vector3((float)dir.x, 0, (float)dir.y), Vector3.up);
                    }
                    break;
                case ClientDisplay.Die:
                    {
                        if (m_bloodObj)
                        {
                            m_bloodObj.transform.Hide(false);
                        }

                        cfg.obj obj = CSingleton<tab.obj>.Inst().Find(value.mId);
                        if (!string.IsNullOrEmpty(obj.fx.die))
                        {
                            FXControl.Create(GamePath.asset.fx.battle, obj.fx.die).PlayAutoDestroy(transform, Util.TimeType.Time);
                        }

                        // One clip index is drawn from the configured die audio list; an empty
                        // list plays nothing.
                        if (obj.dieAudios.Length > 0)
                        {
                            int index = Framework.rand.Range(0, obj.dieAudios.Length);
                            AudioClip die = GameObjPool.Inst().LoadAudioSync(GamePath.asset.music, obj.dieAudios[index] + EX.MP3);
                            MusicManager.Inst().PlaySound(die);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        public override void OnDisplayUpdate(int deltaMs, bool speedUpPlayVideo)
        {
            // Returns only while both the stored and the incoming flag say speed-up; when the
            // incoming flag turns off, the base call below restores the unit.
            if(m_speedUpPlayVideo && speedUpPlayVideo)
            {
                return;
            }

            m_passedTime += deltaMs;
            base.OnDisplayUpdate(deltaMs, speedUpPlayVideo);

            // Waiting can change while moving without a new ObjMoving, so move and idle are
            // re-chosen each frame.
            if (m_moveType == MoveType.Move && m_isWait != value.IsWait())
            {
                m_isWait = value.IsWait();
                DisplayAnim();
            }

            // A carried unit copies its carrier's position each frame and skips prediction and
            // pull; if the carrier cannot be found, the transform stays where it is.
            if (value.carrier != null)
            {
                IGameObj carrier = FightSceneManager.Inst().Find(value.carrier.eId);
                if (carrier != null)
                {
                    transform.position = carrier.transform.position;
                }
            }
            else
            {
                if (!m_pullValue.running)
                {
                    FEVector2D pos, dir;
                    value.PredictTrans(m_passedTime, out pos, out dir);

                    //位置
                    Vector3 targetPos = new Vector3((float)pos.x, 0, (float)pos.y);
                    // While standing, a gap of 0.1 or less on both x and z is left alone.
                    // Otherwise the model covers a quarter of the remaining gap per frame: 4 units
                    // away leaves 3 after one frame and 2.25 after two.
                    if (m_moveType == MoveType.Move || Mathf.Abs(transform.position.x - targetPos.x) > 0.1f || Mathf.Abs(transform.position.z - targetPos.z) > 0.1f)
                    {
                        float controllFactor = 0.25f;
                        transform.position = Vector3.Lerp(transform.position, targetPos, controllFactor);
                    }

                    //方向
                    Quaternion targetRot = Quaternion.LookRotation(new Vector3((float)dir.x, 0, (float)dir.y), Vector3.up);
                    // Turns at most 360 degrees per second: a 16 ms frame allows 5.76 degrees.
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, deltaMs * 0.001f * 360);
                }
                else
                {
                    // Progress against the pull duration: with timeMax 500, 250 ms after the start
                    // gives 0.5, and from 500 ms on the factor stays 1, so the lerp lands on the
                    // target. The lerp starts from the current position each frame, so the
                    // approach is faster than linear.
                    float factor = (m_passedTime - m_pullValue.timeStart) * 1f / m_pullValue.timeMax;
                    factor = Mathf.Clamp01(factor);
                    transform.position = Vector3.Lerp(transform.position, m_pullValue.to, factor);
                    m_pullValue.Draw(socket.body.position);
                }
            }
            
            UpdateFOW();

            if (m_bloodObj)
            {
                var d = value.data;
                // The bar is refreshed only on an HP drop and only while the unit is not outside
                // view. m_oldHp is updated either way, so drops seen outside view are not replayed
                // later.
                if (d.hp.current < m_oldHp)
                {
                    if(GetView() != ViewState.OutsideView)
                    {
                        m_bloodHideMs = FightSceneManager.Inst().timeSync + 5000;
                        if (false == m_bloodObj.activeSelf)
                        {
                            m_bloodObj.transform.Show(false);
                        }

                        // Bar width is the HP fraction: 300 of 1200 gives 0.25.
                        bloodBar.localScale = new Vector3((float)d.hp.current / (float)d.hp.max, 1, 1);
                    }
                }
                m_oldHp = d.hp.current;

                if (m_bloodObj.activeSelf)
                {
                    // The bar hides once the unit leaves view or once five seconds of sync time
                    // pass without damage. Otherwise it follows the hp socket, converted from
                    // world to 2D area coordinates.
                    if (GetView() == ViewState.OutsideView || FightSceneManager.Inst().timeSync > m_bloodHideMs)
                    {
                        m_bloodObj.transform.Hide(false);
                    }
                    else
                    {
                        Vector2 v2;
                        Framework.C3DWorldPosRectangleLocal(socket.hp.transform.position, out v2);
                        m_bloodObj.transform.position = v2;
                    }
                }
            }
        }
        /// <summary>
        /// The body runs at once when called, since there is no yield; the returned enumerator only
        /// waits out the skill's logic time in sync time.
        /// </summary>
        public IEnumerator Attack(cfg.skill skiCfg)
        {
            float animSpeed = 1;
            if(!string.IsNullOrEmpty(skiCfg.castDisplay.anim))
            {
                // For the physical attack, the animation speeds up as its cooldown shrinks: a
                // configured maximum of 1000 against a current cd of 500 plays at 2x. The same
                // speed is passed to the cast effect.
                if(((IAttacker)value).IsPhysic(skiCfg))
                {
                    FESkill phy = value.entity.physic;
                    animSpeed = (float)phy.skiCfg.cd.max / phy.cd;
                }

                Display(skiCfg.castDisplay.anim, animSpeed);
            }

            if(!string.IsNullOrEmpty(skiCfg.castDisplay.fx))
            {
                FXControl fx = FXControl.Create(GamePath.asset.fx.battle, skiCfg.castDisplay.fx);
                fx.duration = skiCfg.castLife.lifeMs * 0.001f;
                fx.speedUp = animSpeed;
                Transform trans = socket.GetSocket(skiCfg.castDisplay.socket);
                fx.PlayAutoDestroy(trans.position, trans.rotation, Util.TimeType.Time);
            }

            // Up to three audio entries play together, each skipped when missing or empty.
            if (skiCfg.audio.Length > 0 && !string.IsNullOrEmpty(skiCfg.audio[0]))
            {
                MusicManager.Inst().PlaySound(skiCfg.audio[0]);
            }
            if (skiCfg.audio.Length > 1 && !string.IsNullOrEmpty(skiCfg.audio[1]))
            {
                MusicManager.Inst().PlaySound(skiCfg.audio[1]);
            }
            if (skiCfg.audio.Length > 2 && !string.IsNullOrEmpty(skiCfg.audio[2]))
            {
                MusicManager.Inst().PlaySound(skiCfg.audio[2]);
            }
            return WaitSeconds.Delay(skiCfg.castLife.logicMs * 0.001f, Util.TimeType.SyncTime);
        }

        /// <summary>
        /// Plays the reborn effect on the model and restores, through m_define, materials swapped
        /// for sneak or Unreal.
        /// </summary>
        public void Reborn()
        {
            FXControl.Create(GamePath.asset.fx.battle, CSingleton<effectResId>.Inst().Find(102038).res).PlayAutoDestroy(obj.transform, Util.TimeType.SyncTime);
            m_define.RestoreAllMaterial();
        }

        void DisplayAnim()
        {
            if (value.AnyExist(PlayerState.Dead))
            {
                // Dead takes priority over freeze (petrify), and freeze over move or idle.
                m_skinAnim.Play(dead, 1f);
            }
            else if (value.AnyExist(PlayerState.Freeze))
            {
                m_skinAnim.FreezeAnimation();
            }
            else
            {
                m_skinAnim.UnfreezeAnimation();
                // Move plays only while moving and not waiting; a waiting mover shows idle.
                Display(m_moveType == MoveType.Move && false == m_isWait ? move : idle);
            }
        }

        public void Hurt(cfg.skill skillCfg, Vector3 fromPos)
        {
            // A tower that has lost at least one tower uses the shared bastion hit effect and
            // turns it so its right axis points horizontally toward the attacker. Other units use
            // the skill's hurt effect.
            bool showBastion = m_isTower && (value as FEMonster).destroyTowers.Count>0;
            var hurtFx = skillCfg.hurtFx;
            var fx = FXControl.Create(GamePath.asset.fx.battle, showBastion ? bastionHit : hurtFx.fx);
            fx.duration = hurtFx.lifeMs * 0.001f;
            fx.PlayAutoDestroy(socket.body.position, Util.TimeType.SyncTime);
            if(showBastion)
            {
                var dir = fromPos - socket.body.position;
                dir.y = 0;
                fx.transform.right = dir;
            }
        }

        public void PullBeign(EntityId caster, FEVector2D targetPos, cfg.effect eff)
        {
            // Any running pull is first ended as interrupted, so its effect is destroyed without
            // snapping. The zero-delta update then applies the new pull at once, unless speed-up
            // makes it return early.
            m_pullValue.End(true, transform);
            m_pullValue.Start(caster, targetPos, eff, m_passedTime);
            OnDisplayUpdate(0, m_speedUpPlayVideo);
        }
        public void PullEnd(EntityId caster)
        {
            // Only the caster that started the current pull can end it; ending normally snaps the
            // transform to the pull target.
            if (m_pullValue.caster == caster)
            {
                m_pullValue.End(false, transform);
            }
        }
        /// <summary>
        /// A mutable struct held in a field and changed through its methods; copying it into a
        /// local would change only the copy.
        /// </summary>
        struct PullValue
        {
            public bool running;
            public EntityId caster;
            public Vector3 from;
            public Vector3 to;
            public int timeStart;
            public int timeMax;
            public FXControl fx;
            public List<Lightning> scripts;
            public void Start(EntityId eId, FEVector2D targetPos, cfg.effect eff, int time)
            {
                running = true;
                if(scripts == null)
                {
                    scripts = new List<Lightning>();
                }
                else
                {
                    scripts.Clear();
                }

                caster = eId;
                to = new Vector3((float)targetPos.x, 0, (float)targetPos.y);
                timeStart = time;
                // The duration in ms comes from the effect's first sparam.
                timeMax = eff.value.sparam[0];
                // The lightning effect and its source point are set only when the effect names an
                // fx and the caster is found; otherwise scripts stays empty and Draw draws
                // nothing.
                if (!string.IsNullOrEmpty(eff.fx))
                {
                    IGameObj ugo = FightSceneManager.Inst().Find(eId);
                    if(ugo!=null)
                    {
                        from = ugo.socket.body.position;
                        fx = FXControl.Create(GamePath.asset.fx.battle, eff.fx);
                        fx.GetComponentsInChildren<Lightning>(scripts);
                    }
                }
            }

            public void End(bool interrput, Transform trans)
            {
                running = false;
                // An interrupted end leaves the unit where it is; a normal end places it on the
                // target.
                if (!interrput)
                {
                    trans.position = to;
                }

                if (fx)
                {
                    FXControl.Destroy(fx);
                    fx = null;
                }
                scripts = null;
            }

            public void Draw(Vector3 position)
            {
                // After End the list is null, so Draw recreates an empty one and draws nothing.
                if (scripts == null)
                {
                    scripts = new List<Lightning>();
                }

                for (int i = 0; i < scripts.Count; ++i)
                {
                    scripts[i].Draw(from, position);
                }
            }
        }

        protected enum MoveType
        {
            Move = 1,
            Stand = 2,
        }
        public long uId { get { return entityId.uniqueId; } }
        public fow.FOWFieldData GetData()
        {
            return m_fowFieldData;
        }
        /// <summary>
        /// Only the local camp's units feed the fog of war. The field is rewritten and the fog
        /// marked dirty only when the grid cell changes or force is set, so moving within one cell
        /// costs nothing.
        /// </summary>
        internal void UpdateFOW(bool force = false)
        {
            if (value.camp != FightSceneManager.Me().camp)
            {
                return;
            }

            var shape = value.entity.obj.fow.shape;
            var radius = value.entity.obj.fow.distance;
            Grid center = GetWorldGrid(position);
            if (force || m_fowFieldData.center.x != center.x || m_fowFieldData.center.z != center.z)
            {
                m_fowFieldData.shape = shape;
                m_fowFieldData.radius = radius;
                m_fowFieldData.center = center;
                fow.FogOfWarEffect.Instance.SetDirty();
            }
        }

        public bool InView(IFOWViewObj target)
        {
            Vector3 delta = transform.position - target.position;
            delta.y = 0;
            // Compares squared horizontal distance with the squared vision distance. With distance
            // 6, a target 3 by 4 away (25) is in view and one exactly 6 away (36) is not.
            float sqrRange = value.entity.obj.fow.distance * value.entity.obj.fow.distance;
            return delta.sqrMagnitude < sqrRange;
        }
    }
}
