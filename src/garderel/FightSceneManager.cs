/*
 * Runs the client side of a lockstep battle and turns its simulation callbacks into on-screen
 * units and effects. Enter hooks OnUpdate into the frame timer and OnClientDisplay into client
 * notifications. StartFight builds the battle and binds the local player, and Receive or
 * Reconnecting queue server steps. Each frame OnUpdate feeds queued steps to the battle through
 * Process and advances it in fixed slices via OnFrameUpdate, running faster when the queue is
 * behind. Skill and hit callbacks spawn effects on the objects in objs, and most are skipped while
 * a large backlog is fast-forwarded. Leave unhooks everything and tears down objs, terrain and the
 * god object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using garderel.simulate;

namespace garderel
{
    public class FightSceneManager : Singleton<FightSceneManager>, IScene, ISkillCast
    {
        public const float YH = 1f;
        /// <summary>
        /// Static, so one instance lasts across scenes; StartFight binds it to the local player and
        /// Leave uninitializes it.
        /// </summary>
        static private GodObj m_god = new GodObj();
        public bool valid
        {
            // True only from StartFight until the battle stops running; timeSync and OnUpdate
            // depend on it.
            get { return m_battle != null && m_battle.running; }
        }

        public int timeSync
        {
            get
            {
                // -1 means no running battle, the same value Leave writes to the timer manager.
                if (!valid) return -1;
                return mod.timeMs;
            }
        }

        #region Fight Operation

        private IFEBattle m_battle;
        /// <summary>
        /// Checked first in OnUpdate; while set, no battle time passes at all.
        /// </summary>
        private bool m_pause;
        /// <summary>
        /// Set when a fight starts and cleared by OnUpdate once fewer than 10 steps are queued;
        /// each change is fired through onRestartUpdate.
        /// </summary>
        private bool m_restart;
        /// <summary>
        /// Set by Nosession during a fight so the message box waits until every queued step has
        /// been processed.
        /// </summary>
        private bool m_nosession;

        public IFEBattle mod
        {
            get { return m_battle; }
        }

        public static IFEPlayer Me()
        {
            return m_me;
        }

        public static GodObj God()
        {
            return m_god;
        }

        /// <summary>
        /// Local player, found in StartFight by matching AuthModule.MyId; stays null if no player
        /// matches.
        /// </summary>
        private static IFEPlayer m_me;
        private static cfg.recommend m_recommend;

        public static cfg.recommend recommend
        {
            get { return m_recommend; }
            // Setting the value fires onRecom on the singleton instance, so listeners see the new
            // recommendation at once.
            set
            {
                m_recommend = value;
                Singleton<FightSceneManager>.Inst().onRecom.Fire();
            }
        }

        public static IArea2D d2Root;

        public GameObject Add2DArea(string name)
        {
            // Both 2D-area helpers do nothing, and Add returns null, until d2Root is assigned.
            if (d2Root == null) return null;
            return d2Root.Add3DObj(name);
        }

        public void Rmv2DArea(GameObject obj)
        {
            if(d2Root!=null) d2Root.Rmv3DObj(obj);
        }

        public bool pause
        {
            get { return m_pause; }
            set
            {
                m_pause = value;
                Time.timeScale = 1;
            }
        }

        #endregion

        private MMOWatcher m_watcher = new MMOWatcher();
        /// <summary>
        /// Reused filler step: Process stamps it with the battle's current step id to advance
        /// across gaps in the queue.
        /// </summary>
        private Net.LockStep m_empty = new Net.LockStep();
        /// <summary>
        /// Server steps in arrival order; the head is matched against the battle's step id and the
        /// tail measures how far behind the client is.
        /// </summary>
        private LinkedList<Net.LockStep> m_lockStepActions = new LinkedList<Net.LockStep>();
        private Util.CoroutineHelper m_cor = new Util.CoroutineHelper();
        public List<IAttackObj> objs = new List<IAttackObj>();
        public TerrainDesign ter = new TerrainDesign();

        public Util.Param1Actions<IFEBattle> onResult = new Util.Param1Actions<IFEBattle>();

        public struct HurtDisplay
        {
            public EntityId caster;
            public EntityId target;
            public AttackResultType resultType;
            public int damage;
        }

        public Util.Param1Actions<HurtDisplay> onHurtDisplay = new Util.Param1Actions<HurtDisplay>();
        public Util.Param1Actions<bool> onRestartUpdate = new Util.Param1Actions<bool>();
        public Util.Param2Actions<long, int> onTalk = new Util.Param2Actions<long, int>();
        public Util.Param2Actions<FEDriveAIObj, FESkill> onAoyi = new Util.Param2Actions<FEDriveAIObj, FESkill>();
        public Util.ParamActions onRecom = new Util.ParamActions();

        public FightSceneManager()
        {
            // Registers the instance as receiver of the simulation's skill-cast callbacks as soon
            // as it is built.
            ClientNotify.onSkillCast = this;
        }

        public Net.IProto CreateImpl(long playerId, object proto)
        {
            return vellabex.ProtoImpls.manager.GetImpl(proto, playerId);
        }

        public void Enter()
        {
            // Clears pause and any deferred no-session so the new scene runs; the handlers added
            // below are removed again in Leave.
            pause = false;
            m_nosession = false;

            Util.TimerManager.Inst().onFrameUpdate.Add(OnUpdate);
            ClientNotify.obj.Add(OnClientDisplay);
        }

        public void Leave()
        {
            // Timer sync goes back to the same -1 that timeSync reports when no battle runs.
            Util.TimerManager.Inst().timeSync = -1;

            MMOWatcher.Inst().LeaveFight();
            m_lockStepActions.Clear();

            Util.TimerManager.Inst().onFrameUpdate.Rmv(OnUpdate);
            ClientNotify.obj.Rmv(OnClientDisplay);

            ter.UnInit();
            // Display objects are uninitialized from the end, then the list is emptied.
            for (int i = objs.Count - 1; i >= 0; --i)
            {
                objs[i].UnInitialize();
            }
            objs.Clear();
            m_god.UnInitialize();
        }

        public void StartFight(vellabex.GMapGameStartNotify startNo, Func<IEnumerator, IEnumerator> display)
        {
            // Assigning through the property fires onRecom with the first recommend table entry.
            recommend = CSingleton<tab.recommend>.Inst().First();

            m_watcher = MMOWatcher.Instance;
            m_battle = IFEBattle.Make(HttpNetwork.pvp.local, m_watcher.gmapdef.type == 1 || m_watcher.gmapdef.type == 0,
                m_watcher.gmapdef.id, m_watcher.combatId, 0, m_watcher.players);
            m_me = System.Array.Find(m_battle.players, it => it.playerId == AuthModule.MyId());
            m_god.Bind(m_me);

            // The server seed drives the battle's random sequence; Process compares it against
            // every step.
            m_battle.StartFight(startNo.randSeed, startNo.dayOfWeek);
            // Steps left from an earlier fight are dropped so they never reach the new battle.
            m_lockStepActions.Clear();

            // Enters catch-up mode; OnUpdate fires false once the queue is short.
            onRestartUpdate.Fire(m_restart = true);
            m_watcher.EnterFight(m_battle);

            // The display wrapper receives GuidePrepare, which waits one frame, and the coroutine
            // starts immediately.
            m_cor.StartCoroutineImmediate(display(GuidePrepare()));
        }

        public void PveSync(int gmapdefId, List<vellabex.GMapPvpLoadNotify.Pdp> pdps)
        {
            // Builds a load notification with the sync action, combat id 0 and the given players,
            // and starts the pvp network with it as the local player.
            var msg = new vellabex.GMapPvpLoadNotify();
            msg.act = vellabex.NotifyAction.Sy;
            msg.gmapdefId = gmapdefId;
            msg.combatId = 0;
            for (int i = 0; i < pdps.Count; ++i)
            {
                msg.players.Add(pdps[i]);
            }
            HttpNetwork.pvp.Start(msg, AuthModule.MyId());
        }

        public void Receive(Net.LockStep step)
        {
            // Steps arriving outside the Fighting state are dropped. A step older than the battle
            // is logged but still queued; Process discards it when it reaches the head.
            if (m_watcher.state == PvpState.Fighting)
            {
                if (step.stepId < m_battle.stepId)
                {
                    Util.Logger.Instance.Error("recevie what fuck ???");
                }
                m_lockStepActions.AddLast(step);
            }
        }

        public void Reconnecting(IList<Net.LockStep> steps)
        {
            if (m_watcher.state == PvpState.Fighting)
            {
                // Unlike Receive, stale resent steps are filtered here, so only steps at or after
                // the battle's current step are appended.
                for (int i = 0; i < steps.Count; ++i)
                {
                    if (steps[i].stepId >= m_battle.stepId)
                        m_lockStepActions.AddLast(steps[i]);
                }
            }
        }

        private void Process()
        {
            // Acts only while m_battle.lockstep is set. A head step equal to the battle's step is
            // checked, dequeued and applied; a head step ahead means steps are missing, so the
            // empty step is applied at the current id and the head stays queued; a head step
            // behind is discarded. Example: battle at 12, head 14, so the empty step goes in as
            // 12.
            if (m_battle.lockstep && m_lockStepActions.Count > 0)
            {
                var it = m_lockStepActions.First.Value;
                if (it.stepId == m_battle.stepId)
                {
                    // Seed and unique-id counters must equal the server's; a mismatch is only
                    // logged and the step is still applied.
                    if (it.randSeed != m_battle.____RandSeed() || it.uId != m_battle.____GetUniqueId())
                        Util.Logger.Instance.Error("not sync");

                    m_lockStepActions.RemoveFirst();
                    m_battle.Process(it);
                }
                else if (it.stepId > m_battle.stepId)
                {
                    m_empty.stepId = m_battle.stepId;
                    m_battle.Process(m_empty);
                }
                else
                {
                    m_lockStepActions.RemoveFirst();
                    Util.Logger.Instance.Error("what fuck ???");
                }
            }
        }

        private void OnUpdate()
        {
            if (pause) return;

            var deltaMs = Time.deltaTime * 1000f;
            DebugWindow.debug((1000 / deltaMs).ToString("0.0"));

            // A long frame is clamped to one lockstep interval, so a hitch never advances the
            // battle by more than that before speed-up.
            if (deltaMs > Global.lockStepInterval) deltaMs = Global.lockStepInterval;

            if (valid)
            {
                if (m_restart && m_lockStepActions.Count < 10)
                    onRestartUpdate.Fire(m_restart = false);

                // A deferred no-session is handled only once the queue is empty, and the frame
                // ends there.
                if (m_nosession && m_lockStepActions.Count <= 0) { m_nosession = false; OnNosession(); return; }
                if (m_lockStepActions.Count > 0)
                {
                    // Speed-up grows with the gap between the newest queued step and the battle,
                    // capped at 10: factor 1 + 0.5 * (2^gap - 1), so gap 0 gives 1, gap 1 gives
                    // 1.5, gap 3 gives 4.5 and gap 10 gives 512.5.
                    int multi = m_lockStepActions.Last.Value.stepId - m_battle.stepId;
                    if (multi > 10) multi = 10;
                    deltaMs *= 1 + 0.5f * ((1 << multi) - 1);
                }

                // Slices the frame time. Process runs before each slice, and a battle still
                // waiting for a lockstep ends the frame, dropping the unused time. Full
                // StepInterval slices run while more than one slice remains, then the rounded
                // remainder runs once; for example 2.5 intervals of time give two full slices and
                // a half slice.
                while (true)
                {
                    Process();
                    // When pvp is not networked the lockstep wait is cancelled every slice, so
                    // local play never stalls on missing steps.
                    if (!HttpNetwork.pvp.IsNet) m_battle.CancelLockStep();
                    if (m_battle.lockstep) return;
                    if (deltaMs <= IFEBattle.StepInterval) break;
                    deltaMs -= IFEBattle.StepInterval;
                    OnFrameUpdate(IFEBattle.StepInterval);
                }
                OnFrameUpdate(Mathf.RoundToInt(deltaMs));
            }
        }

        public void Nosession()
        {
            // Outside a fight the message shows at once; during a fight OnUpdate shows it after
            // draining the queue.
            if (m_watcher.state != PvpState.Fighting) OnNosession();
            else m_nosession = true;
        }

        private void OnNosession()
        {
            // Stops the watcher, then shows a one-button message box whose confirm pops back to
            // the main state as a failure.
            m_watcher.Stop();
            var frame = Singleton<GuiManager>.Inst().ShowFrame<LSharpScript.MessageBoxFrame>();
            frame.SetDesc(CodeStr.StrValue(100053), LSharpScript.MsgBoxType.Mbt_Ok);
            frame.SetDelegater(() => { Singleton<StateManager>.Inst().PopWithFailed(StateType.Main, 1); }, null);
        }

        public void Replaced()
        {
            // Same flow as OnNosession, but confirming switches to the login state.
            m_watcher.Stop();
            var frame = Singleton<GuiManager>.Inst().ShowFrame<LSharpScript.MessageBoxFrame>();
            frame.SetDesc(CodeStr.StrValue(100054), LSharpScript.MsgBoxType.Mbt_Ok);
            frame.SetDelegater(() => { Singleton<StateManager>.Inst().Change(StateType.Login, 0); }, null);
        }

        /// <summary>
        /// Waits one frame; StartFight passes it through the caller's display wrapper.
        /// </summary>
        IEnumerator GuidePrepare()
        {
            yield return null;
        }

        private void OnClientDisplay(IObject value, ClientDisplay display)
        {
            // Maps simulation object events to display objects in objs, which Find and the skill
            // callbacks search by entity id.
            switch (display)
            {
                case ClientDisplay.Add:
                case ClientDisplay.SummonOut:
                    // Only monsters, NPCs and raxes get an on-screen unit; other
                    // object types are ignored here.
                    switch (value.type)
                    {
                        case Obj3DType.Monster:
                        case Obj3DType.Npc:
                            var it0 = new DriveAIObj();
                            // The flag marks the unit as summoned (summon effect instead of born
                            // effect) only when it came from SummonOut.
                            it0.Initialize(value, display == ClientDisplay.SummonOut, speedUpPlayVideo);
                            objs.Add(it0);
                            break;
                        case Obj3DType.Rax:
                            var it1 = new RaxObj();
                            // Raxes never take the summon effect.
                            it1.Initialize(value, false, speedUpPlayVideo);
                            objs.Add(it1);
                            break;
                    }
                    break;
                case ClientDisplay.Rmv:
                    {
                        // Removed from the list before uninitializing, so later lookups no longer
                        // see it.
                        var idx = objs.FindIndex(it => it.entityId == value.eId);
                        if (idx >= 0)
                        {
                            var obj = objs[idx];
                            objs.RemoveAt(idx);
                            obj.UnInitialize();
                        }
                        break;
                    }
                case ClientDisplay.Reborn:
                    {
                        // Only DriveAIObj units are reborn in place; when no DriveAIObj has that
                        // id, the event is handled as Add.
                        var obj = objs.Find(it => it.entityId == value.eId) as DriveAIObj;
                        if (obj != null) obj.Reborn();
                        else OnClientDisplay(value, ClientDisplay.Add);
                        break;
                    }
            }
        }

        /// <summary>
        /// True when the queued backlog exceeds 3000 ms of lockstep time; display objects then play
        /// faster and most skill callbacks return early. It is only recomputed while steps are
        /// queued, so an empty queue keeps the last value.
        /// </summary>
        bool speedUpPlayVideo;
        protected void OnFrameUpdate(int deltaMs)
        {
            if (m_lockStepActions.Count > 0)
            {
                var it = m_lockStepActions.Last.Value;
                // Example: with a 100 ms lockstep interval, being more than 30 steps behind turns
                // it on.
                speedUpPlayVideo = (it.stepId - m_battle.stepId) * Global.lockStepInterval > 3000;
            }

            // Battle time is published and display objects update before the battle runs this
            // slice, so they work from its state before the run.
            Util.TimerManager.Inst().timeSync = m_battle.timeMs;
            for (var i = objs.Count - 1; i >= 0; --i)
            {
                objs[i].OnDisplayUpdate(deltaMs, speedUpPlayVideo);
            }
            m_battle.Run(deltaMs);
        }

        public ISpline GetSpline(int splineId)
        {
            // Linear search through one spline set; returns null when no spline has the id.
            var paths = MapManager.Inst().FindSpline("");
            for (int i = 0; i < paths.splines.Count; ++i)
            {
                var cache = paths.splines[i];
                if (cache.Id == splineId)
                    return cache;
            }
            return null;
        }

        public IEnumerator PreLoad(GameObject go)
        {
            // Terrain is set up from the loaded scene object; Leave undoes it.
            ter.Init(go);
            yield return null;
        }

        public IGameObj Find(EntityId objId)
        {
            return objs.Find(it => it.entityId == objId);
        }

        public IGameObj Find(Obj3DType objType, int uniqueId)
        {
            // Same lookup as the EntityId overload, with the id built from type and unique id.
            return Find(new EntityId(objType, uniqueId));
        }

        public void OnNotifyFightResult()
        {
            onResult.Fire(mod);
        }

        public void Cast2Position(EntityId casterId, cfg.skill skillCfg, FEVector2D targetPos)
        {
            // Skill visuals are skipped while fast-forwarding; the other visual callbacks below
            // check the same flag, except PassGate and PullEnd.
            if (speedUpPlayVideo) return;
            m_cor.StartCoroutineImmediate(_Cast2Position(casterId, skillCfg, targetPos));
        }

        public void Cast2Targets(EntityId casterId, cfg.skill skillCfg, IList<EntityId> targets)
        {
            if (speedUpPlayVideo) return;
            m_cor.StartCoroutineImmediate(_Cast2Targets(casterId, skillCfg, targets));
        }

        public void HitPosition(IAttacker caster, cfg.skill skillCfg, FEVector2D targetPos, IList<EntityId> targets)
        {
            if (speedUpPlayVideo) return;
            _HitPosition(caster, skillCfg, targetPos, targets);
        }

        public void HitTargets(IAttacker caster, cfg.skill skillCfg, IList<EntityId> targets)
        {
            if (speedUpPlayVideo) return;
            var pos = caster.GetPosition();
            // Simulation positions are 2D; x maps to world x and y to world z, on the ground
            // plane.
            _HitTargets(caster, new Vector3((float)pos.x, 0, (float)pos.y), skillCfg, targets);
        }

        public void GetHurt(EntityId caster, EntityId target, AttackResultType resultType, int damage)
        {
            if (speedUpPlayVideo) return;
            // No damage is drawn here; listeners of onHurtDisplay receive the packed event.
            onHurtDisplay.Fire(new HurtDisplay { caster = caster, target = target, resultType = resultType, damage = damage });
        }

        public void ChainHit(cfg.effect effect, IList<EntityId> targetIds)
        {
            if (speedUpPlayVideo) return;

            // Links consecutive found targets in list order with one lightning effect per pair;
            // missing targets are skipped, so targets A, missing, C give a single bolt from A to
            // C.
            if (!string.IsNullOrEmpty(effect.fx))
            {
                IGameObj curr = null;
                for (int i = 0; i < targetIds.Count; ++i)
                {
                    var next = Find(targetIds[i]);
                    if (next == null) continue;

                    if (curr != null)
                    {

                        var fxCtrl = FXControl.Create(GamePath.asset.fx.battle, effect.fx, true);

                        var lights = fxCtrl.GetComponentsInChildren<Lightning>();
                        for (int j = 0; j < lights.Length; ++j)
                        {
                            lights[j].start = curr.socket.body;
                            lights[j].end = next.socket.body;
                        }

                        // The effect sits midway between the next target's body socket and the
                        // current target's root transform.
                        fxCtrl.PlayAutoDestroy((next.socket.body.position + curr.transform.position) * 0.5f, Util.TimeType.Time);
                        fxCtrl.transform.localScale = Vector3.one;
                    }

                    curr = next;
                }
            }
        }

        public void PassGate(FEDriveAIObj target)
        {
            var obj = objs.Find(it => it.entityId == target.eId);

            // Plays the gate effect at the unit's old position, snaps its transform to the
            // simulation position and facing, then plays the same effect at the new position.
            FXControl fxPassGate1 = FXControl.Create(GamePath.asset.fx.battle, CSingleton<tab.effectResId>.Inst().Find(102034).res, true);
            fxPassGate1.PlayAutoDestroy(obj.transform.position, Util.TimeType.SyncTime);
            fxPassGate1.transform.localScale = Vector3.one;

            var pos = target.GetPosition();
            var dir = target.GetDirection();
            obj.transform.position = new Vector3((float)pos.x, 0, (float)pos.y);
            obj.transform.rotation = Quaternion.LookRotation(new Vector3((float)dir.x, 0, (float)dir.y), Vector3.up);

            FXControl fxPassGate2 = FXControl.Create(GamePath.asset.fx.battle, CSingleton<tab.effectResId>.Inst().Find(102034).res, true);
            fxPassGate2.PlayAutoDestroy(obj.transform.position, Util.TimeType.SyncTime);
            fxPassGate2.transform.localScale = Vector3.one;
        }

        public void PullBegin(EntityId caster, EntityId target, FEVector2D targetPos, cfg.effect effect)
        {
            if (speedUpPlayVideo) return;
            var obj = objs.Find(it => it.entityId == target) as DriveAIObj;
            // Only DriveAIObj units can be pulled; other objects ignore the call.
            if (obj != null) obj.PullBeign(caster, targetPos, effect);
        }

        public void PullEnd(EntityId caster, EntityId target)
        {
            // Has no fast-forward check, so the end call reaches the unit even while visuals are
            // skipped.
            var obj = objs.Find(it => it.entityId == target) as DriveAIObj;
            if (obj != null) obj.PullEnd(caster);
        }

        void CheckAoyi(FEDriveAIObj caster, cfg.skill skiCfg)
        {
            if (caster.root == Me() && caster.root.hero == caster) // 只有主控角色释放的技能
            {
                // onAoyi fires only for a non-passive skill whose entry in the caster's skills has
                // the aoyi flag.
                var fs = caster.entity.FindSki(skiCfg.id);
                if (fs != null && fs.aoyi && !skiCfg.isPassive())
                {
                    onAoyi.Fire(caster, fs);
                }
            }
        }

        private IEnumerator _Cast2Targets(EntityId casterId, cfg.skill skiCfg, IList<EntityId> targetIds)
        {
            // Plays the caster's attack, then one flying visual per target, all removed after the
            // time needed to reach the first target.
            var caster = Find(casterId) as DriveAIObj;
            if (caster == null) yield break;

            CheckAoyi(caster.value, skiCfg);
            yield return caster.Attack(skiCfg);

            if (!string.IsNullOrEmpty(skiCfg.flyDisplay.fx) && targetIds.Count > 0)
            {
                // The caster is looked up again after the attack yield, as it may have been
                // removed meanwhile.
                caster = Find(casterId) as DriveAIObj;
                if (caster == null) yield break;

                var start = caster.socket.attack.position;
                var curve = skiCfg.flyDisplay.curve;
                // Curve 1 draws lasers from the caster; any other curve spawns flying objects,
                // which follow targets in real time only when curve is 2.
                if (curve == 1)
                {
                    var lasers = new List<SkillLaser>();
                    for (int i = 0; i < targetIds.Count; ++i)
                    {
                        var obj = new SkillLaser();
                        obj.Initialize(casterId, skiCfg, targetIds[i]);
                        lasers.Add(obj);
                    }

                    var target = Find(targetIds[0]);
                    // If the first target is gone there is no wait and the visuals are removed
                    // right away.
                    if (target != null)
                    {
                        var dis = (target.transform.position - start).magnitude;
                        // Flight time in ms is distance / (speed * 0.01) * 1000; distance 5 and
                        // speed 500 give 5 / 5 * 1000 = 1000 ms, waited in sync time.
                        float delta = dis * 1000 / (skiCfg.flyDisplay.speed * 0.01f);
                        yield return WaitSeconds.Delay(delta * 0.001f, Util.TimeType.SyncTime);
                    }

                    for (int i = 0; i < lasers.Count; ++i)
                    {
                        lasers[i].UnInitialize();
                    }
                }
                else
                {
                    bool realtime = skiCfg.flyDisplay.curve == 2;
                    var flys = new List<ISkillFly>();
                    for (int i = 0; i < targetIds.Count; ++i)
                    {
                        var obj = new SkillFlyPurchase();
                        obj.Initialize(start, targetIds[i], skiCfg, realtime);
                        flys.Add(obj);
                    }

                    var target = Find(targetIds[0]);
                    if (target != null)
                    {
                        var dis = (target.transform.position - start).magnitude;
                        float delta = dis * 1000 / (skiCfg.flyDisplay.speed * 0.01f);
                        yield return WaitSeconds.Delay(delta * 0.001f, Util.TimeType.SyncTime);
                    }

                    for (int i = 0; i < flys.Count; ++i)
                    {
                        flys[i].UnInitialize();
                    }
                }
            }
        }

        private IEnumerator _Cast2Position(EntityId casterId, cfg.skill skiCfg, FEVector2D targetPos)
        {
            // Like _Cast2Targets with a single curve flying to a ground point, timed by the same
            // distance formula.
            var caster = Find(casterId) as DriveAIObj;
            if (caster == null) yield break;

            CheckAoyi(caster.value, skiCfg);
            yield return caster.Attack(skiCfg);

            if (!string.IsNullOrEmpty(skiCfg.flyDisplay.fx))
            {
                caster = Find(casterId) as DriveAIObj;
                if (caster == null) yield break;


                var ani_start = caster.socket.attack.position;
                var end = new Vector3((float)targetPos.x, 0, (float)targetPos.y);

                var skillFly = new SkillFlyCurve();
                skillFly.Initialize(ani_start, end, skiCfg);

                var dis = (end - ani_start).magnitude;
                float delta = dis * 1000 / (skiCfg.flyDisplay.speed * 0.01f);

                yield return WaitSeconds.Delay(delta * 0.001f, Util.TimeType.SyncTime);
                skillFly.UnInitialize();
            }
        }

        private void _HitPosition(IAttacker caster, cfg.skill skillCfg, FEVector2D targetPos, IList<EntityId> targets)
        {
            var vHitPos = new Vector3((float)targetPos.x, 0, (float)targetPos.y);
            if (!string.IsNullOrEmpty(skillCfg.hitFx))
            {
                // Circle and Physic2Ski scopes show the hit effect at the hit point; rectangle and
                // fan scopes show it at the caster, turned toward the hit point, and need an
                // FEDriveAIObj caster.
                switch (skillCfg.target.scope)
                {
                    case cfg.skill.ScopeType.Circle:
                    case cfg.skill.ScopeType.Physic2Ski:
                        var fx = FXControl.Create(GamePath.asset.fx.battle, skillCfg.hitFx, true);
                        // hitLife is in ms while the effect duration is in seconds.
                        fx.duration = skillCfg.hitLife.lifeMs * 0.001f;
                        fx.PlayAutoDestroy(vHitPos, Util.TimeType.SyncTime);
                        break;
                    case cfg.skill.ScopeType.Rectangle:
                    case cfg.skill.ScopeType.Fan:
                        var drive = caster as FEDriveAIObj;
                        if (drive != null)
                        {
                            var pos = drive.GetPosition();
                            Vector3 startpos = new Vector3((float)pos.x, 0, (float)pos.y);
                            // Sky units start the effect at height 1 instead of the ground.
                            if (drive.entity.gfly == GroundFly.Sky)
                                startpos.y = 1f;
                            var fx0 = FXControl.Create(GamePath.asset.fx.battle, skillCfg.hitFx, true);
                            fx0.duration = skillCfg.hitLife.lifeMs * 0.001f;
                            fx0.PlayAutoDestroy(startpos, Util.TimeType.SyncTime);
                            fx0.transform.rotation = Quaternion.LookRotation(vHitPos - startpos, Vector3.up);
                        }
                        break;
                }
            }
            _HitTargets(caster, vHitPos, skillCfg, targets);
        }

        private void _HitTargets(IAttacker caster, Vector3 targetPos, cfg.skill skillCfg, IList<EntityId> targets)
        {
            // Shake parameters are fixed; only the skill's flag decides whether it plays.
            if (skillCfg.camShake)
            {
                Singleton<CameraControl>.Inst().PlayShake(new ShakeParam
                {
                    shakeType = ShakeParam.ShakeType.Random,
                    distance = 5,
                    intensity = 0.1f,
                    duration = 1f
                });
            }

            if (!string.IsNullOrEmpty(skillCfg.hurtFx.fx))
            {
                for (int i = 0; i < targets.Count; ++i)
                {
                    var obj = Find(targets[i]);
                    if (obj == null) continue;

                    var drive = obj as DriveAIObj;
                    if (drive != null)
                    {
                        // With a caster, the hurt position becomes the caster's position instead
                        // of the hit point, and the changed value stays for later targets.
                        if (caster != null)
                        {
                            var pos = caster.GetPosition();
                            targetPos.x = (float)pos.x;
                            targetPos.z = (float)pos.y;
                        }
                        drive.Hurt(skillCfg, targetPos);
                    }
                    else
                    {
                        // Targets that are not DriveAIObj get a plain hurt effect at their body
                        // socket for hurtFx.lifeMs.
                        FXControl fxCtrl = FXControl.Create(GamePath.asset.fx.battle, skillCfg.hurtFx.fx, true);
                        fxCtrl.duration = skillCfg.hurtFx.lifeMs * 0.001f;
                        fxCtrl.PlayAutoDestroy(obj.socket.body.position, Util.TimeType.SyncTime);
                    }
                }
            }
        }
    }
}
