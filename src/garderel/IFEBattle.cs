/*
 * Runs one deterministic battle in fixed lockstep steps. After a preparation delay, Run turns
 * frame time into steps of StepInterval. On the server, each step bundles the players' queued
 * commands and stamps it with the step id, random seed and unique id. It then caches the step,
 * sends it to loaded players and applies it with Process. A client instead sets lockstep and stops
 * stepping until Process or CancelLockStep clears it. StartFight builds everything from the map
 * config, and the battle owns the spawned objects, raxes and bullets and answers all area queries
 * over them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Net;
using Util;
using garderel.simulate;

namespace garderel
{
    public abstract class IFEBattle : FEFightImpl<IFEPlayer>, ILockStepFight
    {
        /// <summary>
        /// Holds the serialized server steps: RunStep sends its buffer, ReSync hands reconnecting
        /// players to it, and VideoSave appends its data.
        /// </summary>
        ReconnectCacher rc = new ReconnectCacher();

        /// <summary>
        /// Seed given to StartFight; m_rand is seeded from it there, and its current persudoSeed is
        /// stamped into every server step.
        /// </summary>
        private int m_randSeed;
        public int randSeed { get { return m_randSeed; } }
        internal FastRandom rand { get { return m_rand; } }
        private FastRandom m_rand;
        /// <summary>
        /// Its current value is stamped into each server step; IncThenGetUniqueId advances it.
        /// </summary>
        private UniqueIdMaker m_uIdMaker = new UniqueIdMaker();

        /// <summary>
        /// While true, Run accumulates no time and runs no steps; RunStep sets it on clients, and
        /// Process or CancelLockStep clears it.
        /// </summary>
        public bool lockstep = false;

        private bool m_isServer;

        public readonly FEMessageModule messageManager = new FEMessageModule();
        public MissionManager mmgr { get; private set; }
        /// <summary>
        /// The PvE waves of a map that lists levelIds; null on other maps.
        /// </summary>
        public FELevel level { get; private set; }

        public AI ai = new AI();

        protected int m_splineUId = 0x10000000;

        protected List<PathDef> m_pathDefs = new List<PathDef>();
        protected List<ISpline> m_splines = new List<ISpline>();
        protected List<IFEBullet> m_bullets = new List<IFEBullet>();

        public MapManager.Map smap { get; private set; }
        public garderel.cfg.map mapCfg { get; private set; }
        public int dayOfWeek { get; private set; }

        public Nav.Navigate nav { get; private set; }
        /// <summary>
        /// Set in StartFight to a rectangle centred on the origin with the map's size.
        /// </summary>
        public physic.Rect area;

        public FETavern tavern { get; private set; }

        /// <summary>
        /// Null whenever the current state is not a battle state, in which case state reports
        /// Unknown.
        /// </summary>
        public IFEBattleState<IFEBattle, FightState> bstate
        {
            get { return GetState() as IFEBattleState<IFEBattle, FightState>; }
        }
        public FightState state { get { return bstate != null ? bstate.state : FightState.Unknown; } }

        public abstract CombatResult result { get; }
        public abstract void Surrender(long playerId);
        public abstract void OnPlayerDie(IFEPlayer obj);

        public MapVector<EntityId, FEDriveAIObj> objs { get; private set; }
        public List<FERax> raxes { get; private set; }

        protected IFEBattle(bool isServer)
        {
            m_isServer = isServer;
            mmgr = new MissionManager(this);
        }
        /// <summary>
        /// With no navigation data it returns false and leaves points untouched; otherwise points
        /// is cleared before the search fills it.
        /// </summary>
        public bool FindPath(FEVector2D from, FEVector2D to, List<FEVector2D> points)
        {
            if (nav != null) {
                points.Clear();
                return nav.Find(from, to, points);
            }

            return false;
        }
        public Nav.NavMesh.Triangle FindTriangle(FEVector2D pos)
        {
            return nav != null ? nav.FindTriangle(pos) : null;
        }
        public Nav.NavMesh.Triangle FindTriangle(Nav.NavMesh.Edge edge)
        {
            // Requires nav, which exists only when the map has navigation data.
            return nav.FindTriangle(edge);
        }
        public FEVector2D FindVertex(int idx)
        {
            return nav.GetPos(idx);
        }
        /// <summary>
        /// Every player is wrapped in an FEPlayerPlace in the given order; StartFight must still be
        /// called before the battle runs.
        /// </summary>
        public static IFEBattle Make(IHelper helper, bool isServer, int gmapdef, int combatId, int roomId, IList<IPlayer> players)
        {
            var feplayers = new IFEPlayer[players.Count];
            var feb = new FEBattlePvpMulti(isServer);
            for (int i = 0; i < players.Count; ++i) {
                var p = players[i];
                feplayers[i] = new FEPlayerPlace(p);
            }
            feb.Initialize(helper, gmapdef, combatId, roomId, feplayers);
            return feb;
        }
        /// <summary>
        /// For example, a Red result gives Lose for a Blue camp, and Draw gives Draw for any camp;
        /// any other pairing gives None.
        /// </summary>
        public static PlayerResult GetResult(CombatResult result, Camp camp)
        {
            switch (result) {
            case CombatResult.Red:
                switch (camp) {
                case Camp.Red: return PlayerResult.Win;
                case Camp.Blue: return PlayerResult.Lose;
                }
                break;
            case CombatResult.Blue:
                switch (camp) {
                case Camp.Red: return PlayerResult.Lose;
                case Camp.Blue: return PlayerResult.Win;
                }
                break;
            case CombatResult.Draw:
                return PlayerResult.Draw;
            }
            return PlayerResult.None;
        }
        internal T Alloc<T>() where T : AutoRelease, new()
        {
            return Pool<T>.Alloc();
        }
        internal void Free(AutoRelease v)
        {
            // The object must not be used after this call.
            v.Dispose();
        }
        public virtual void StartFight(int randSeed, int dayOfWeek)
        {
            Logger.Instance.Info(string.Format("battle {0} start!", uId));
            m_running = true;
            m_randSeed = randSeed;
            // mapCfg must be loaded first, because every later step reads it, and smap must
            // precede area and the startup objects, which look up its transforms.
            mapCfg = CSingleton<tab.map>.Inst().Find(m_gmapdef.mapId);
            this.dayOfWeek = dayOfWeek;
            m_rand = new FastRandom((uint)randSeed);
            smap = MapManager.Inst().GetMap(mapCfg.res);
            // A map size of (100, 60) passes -50, 50, -30 and 30.
            area = new physic.Rect(-smap.size.x / 2, smap.size.x / 2, -smap.size.y / 2, smap.size.y / 2);

            var nv = MapManager.Inst().GetNav(mapCfg.res);
            if (nv != null) {
                nav = new Nav.Navigate(nv);
            }
            tavern = new FETavern();
            tavern.Initialize();

            /** 寻路 */
            NewSplines();
            /** 加载起始的npc */
            StartUpObj(mapCfg.startups);
            /** 关卡波次 */
            if (mapCfg.levelIds.Length > 0) {
                level = new FELevel();
                level.Initialize(this, mapCfg);
            }

            for (int i = 0; i < players.Length; ++i) {
                IFEPlayer p = players[i];
                // Each player gets the first bastion whose camp matches its own; if none matches,
                // Array.Find yields the default value.
                var bs = Array.Find(mapCfg.bastions, it => it.camp == p.camp);
                (p as FEPlayerPlace).Initialize(this, bs);
            }

            // Run treats the battle as not started and calls only Update(0) until a battle state
            // is current.
            ChangeState<FENormalState>().Initialize(this, null);

            // Run adds frame time here until Global.fight.prepareTime is reached, and only then
            // starts counting steps.
            m_prepareAnimMs = 0;
        }
        public virtual void StopFight()
        {
            // Missions are checked while the battle still counts as running; the result is
            // reported only after running is cleared.
            mmgr.CheckWhenStopFight();

            m_running = false;
            ReportResult();

            // Integer division logs whole seconds, so 12,345 ms prints 12.
            Logger.Instance.Info(string.Format("battle {0} end {1}", uId, (timeMs / 1000).ToString()));
        }
        internal int IncThenGetUniqueId() { return m_uIdMaker.IncThenGet(); }
        abstract protected void ReportResult();

        /// <summary>
        /// Returns the current id without advancing it; this is the same value RunStep stamps into
        /// a step.
        /// </summary>
        public int ____GetUniqueId()
        {
            return m_uIdMaker.Get();
        }
        public int ____RandSeed()
        {
            return (int)m_rand.persudoSeed;
        }

        // ILockStepFight
        public static int StepInterval { get { return Global.lockStepInterval; } }
        public int stepId { get; private set; }
        /// <summary>
        /// Elapsed logic time is derived only from steps: with a 50 ms interval, step 300 is 15,000
        /// ms.
        /// </summary>
        public int timeMs { get { return stepId * StepInterval; } }

        /// <summary>
        /// Leftover milliseconds not yet consumed by a whole step, carried across Run calls.
        /// </summary>
        private int m_remainMs;
        private int m_prepareAnimMs = 0;
        public int prepareAnimMs { get { return m_prepareAnimMs; } }
        /// <summary>
        /// Lets Run resume stepping without a step ever being processed.
        /// </summary>
        public void CancelLockStep()
        {
            lockstep = false;
        }
        public override void Initialize(IHelper helper, int gmapdef, int combatId, int roomId, IFEPlayer[] players)
        {
            base.Initialize(helper, gmapdef, combatId, roomId, players);

            // These collections exist only after Initialize, so spawning or queries must come
            // after it.
            objs = new MapVector<EntityId, FEDriveAIObj>();
            raxes = new List<FERax>();

            rc.Initialize();
        }
        public override void UnInitialize()
        {
            // Each object still alive and each bullet are handed back through Free before the
            // level, the reconnect cache and the base are torn down.
            objs.ForEach(it => Free(it.Value));
            for (int i = 0; i < m_bullets.Count; ++i) Free(m_bullets[i]);
            if (level != null) level.UnInitialize();

            rc.UnInitialize();
            base.UnInitialize();
        }
        /// <summary>
        /// Writes the map definition id, the player count, one record per player, the seed and the
        /// cached step data. It then rewinds the stream and copies everything in it, in 1024-byte
        /// chunks, to video.bin in the working directory; File.Create replaces any existing file.
        /// </summary>
        public static void VideoSave(IFEBattle room, CodeStream os)
        {
            os.WriteInt32(room.gmapdef.id);

            os.WriteInt32(room.players.Length);
            for (int i = 0; i < room.players.Length; ++i) {
                var p = room.players[i];
                var pdp = new garderel.vellabex.GMapPvpLoadNotify.Pdp {
                    camp = (int)p.camp,
                    loadingProgress = p.loadProgress,
                    pdp = p.pdp,
                    robot = p.robot,
                };
                pdp.Write(os);
            }

            os.WriteInt32(room.m_randSeed);
            room.rc.VideoSave(os);

            os.Seek(0, SeekOrigin.Begin);
            var buff = PoolByteArrayAlloc.Alloc(1024);
            var fs = System.IO.File.Create("video.bin");
            while (true) {
                var length = os.Read(buff, 0, buff.Length);
                if (length > 0) fs.Write(buff, 0, length);
                else break;
            }
            fs.Close();

            PoolByteArrayAlloc.Free(buff);
        }
        public override void ReSync(IPlayer player, int reconnectStepId)
        {
            // A non-positive step id means the player starts from scratch, so it first gets the
            // start notify carrying the seed and day.
            if (reconnectStepId <= 0)
                Send(player.playerId, ConvertStart());
            rc.Reconnect(player, reconnectStepId);
        }
        /// <summary>
        /// Only Monster and Npc entries spawn; other types are skipped, and all spawns get a zero
        /// lifetime.
        /// </summary>
        private void StartUpObj(cfg.map._npc[] startupCfgs)
        {
            for (int i = 0; i < startupCfgs.Length; ++i) {
                var startupCfg = startupCfgs[i];
                var tran = Array.Find(this.smap.trans, it => it.id == startupCfg.coord);
                switch (startupCfg.type) {
                case Obj3DType.Monster:
                    AddMonster(startupCfg.camp, new AttrInfo(startupCfg.mId), new CreateInfo(null, false, tran.pos, tran.dir, false, 0), 0);
                    break;
                case Obj3DType.Npc:
                    AddNpc(startupCfg.camp, new AttrInfo(startupCfg.mId), new CreateInfo(null, false, tran.pos, tran.dir, false, 0), 0);
                    break;
                }
            }
        }

        /////// 寻路
        internal void NewSplines()
        {
            // Splines are found by the map's name, while the map itself was loaded by res.
            var splines = MapManager.Inst().FindSpline(mapCfg.name);
            for (int i = 0; i < splines.splines.Count; ++i) {
                var sp = splines.splines[i] as ISpline;
                m_splines.Add(sp);
            }
        }
        /// <summary>
        /// A path is generated once per id; later calls with the same id do nothing, and GetPathDef
        /// returns null for ids never built.
        /// </summary>
        internal void NewPathDef(int pathId)
        {
            if (!m_pathDefs.Exists(it => it.pathId == pathId)) {
                var pdf = CSingleton<tab.pathLine>.Inst().Find(pathId);
                PathDef pd = PathCreator.Gen(this, pdf);
                m_pathDefs.Add(pd);
            }
        }
        public ISpline GetSpline(int splineId)
        {
            return m_splines.Find(it => it.Id == splineId);
        }
        public PathDef GetPathDef(int pathId)
        {
            return m_pathDefs.Find(it => it.pathId == pathId);
        }
        ///////

        internal virtual void LogicUpdate(int deltaMs)
        {
            mmgr.OnLockStepUpdate(deltaMs);
            if (level != null) level.OnLockStepUpdate(deltaMs);

            for (int i = 0; i < players.Length; ++i)
                players[i].OnLockStepUpdate(deltaMs);

            objs.ForEach(it => it.Value.OnLockStepUpdate(deltaMs));
            objs.ForEach(it => {
                var obj = it.Value;
                if (obj.entity.obj.movable && obj.moveType == FEDriveAIObj.MoveType.Move) {
                    obj.finder.UpdatePosition(deltaMs);
                    obj.path.Update(deltaMs);
                }
            });
            // Iterating backwards means a bullet removed from the list during its own update does
            // not shift bullets not yet visited.
            for (int i = m_bullets.Count - 1; i >= 0; --i) {
                m_bullets[i].OnLockStepUpdate(deltaMs);
            }
        }

        public override void Run(int dt)
        {
            // While no battle state is current, Update runs with zero time and no preparation or
            // step time is counted.
            if (state == FightState.Unknown) Update(0);
            else if (m_prepareAnimMs < Global.fight.prepareTime) m_prepareAnimMs += dt;
            else if (!lockstep) {
                // With a 50 ms interval, 30 ms left over and dt of 80, the total is 110: two steps
                // run and 10 ms carry over.
                m_remainMs += dt;
                // Rechecking lockstep lets a client run at most one step before it must wait.
                while (!lockstep && m_remainMs >= StepInterval) {
                    m_remainMs -= StepInterval;
                    stepId++;
                    RunStep(StepInterval);
                }
            }
        }

        /// <summary>
        /// These player commands all look up the player by id and forward to it.
        /// </summary>
        public void RaxPlace(long playerId, int idx, int coord)
        {
            FindPlayer(playerId).RaxPlace(idx, coord);
        }
        public void RaxDestroy(long playerId, int coord)
        {
            FindPlayer(playerId).RaxDestroy(coord);
        }
        public void CastSki(long playerId, int idx, int coord, int skiOpt)
        {
            FindPlayer(playerId).CastSki(idx, coord, skiOpt);
        }
        public void OpenEvent(long playerId, int idx)
        {
            FindPlayer(playerId).OpenEvent(idx);
        }
        public void CloseEvent(long playerId, int idx, int option)
        {
            FindPlayer(playerId).CloseEvent(idx, option);
        }
        public void CardFix(long playerId, int idx)
        {
            FindPlayer(playerId).CardFix(idx);
        }
        public void CardRefresh(long playerId)
        {
            FindPlayer(playerId).CardRefresh();
        }
        public void BuyHero(long playerId, int mId)
        {
            FindPlayer(playerId).BuyHero(mId);
        }
        public void CastHeroSkill(long playerId, int skiId)
        {
            FindPlayer(playerId).CastHeroSkill(skiId);
        }
        public void BuyHeroLv(long playerId)
        {
            FindPlayer(playerId).BuyHeroLv();
        }
        public void Talk(long playerId, int emotionId)
        {
            FindPlayer(playerId).Talk(emotionId);
        }
        /// <summary>
        /// Raxes are kept in their own list rather than in objs, and the client is told through an
        /// Add notification.
        /// </summary>
        internal FERax AddRax(Camp camp, AttrInfo attr, int coord, FEPlayerPlace owner)
        {
            var ax = Alloc<FERax>();
            ax.Initialize(this, camp, attr, coord, owner);
            raxes.Add(ax);
            ClientNotify.obj.Fire(ax, ClientDisplay.Add);
            return ax;
        }
        internal FEHero AddHero(Camp camp, AttrInfo attr, CreateInfo create, int lifeMs)
        {
            return AddTarget<FEHero>(camp, attr, create, lifeMs, false);
        }
        internal FEMonster AddMonster(Camp camp, AttrInfo attr, CreateInfo create, int lifeMs)
        {
            return AddTarget<FEMonster>(camp, attr, create, lifeMs, false);
        }
        /// <summary>
        /// Same as AddMonster, except the monster is marked as a bastion before it is registered.
        /// </summary>
        internal FEMonster AddBastion(Camp camp, AttrInfo attr, CreateInfo create, int lifeMs)
        {
            return AddTarget<FEMonster>(camp, attr, create, lifeMs, true);
        }
        private T AddTarget<T>(Camp camp, AttrInfo attr, CreateInfo create, int lifeMs, bool asBastion) where T : FEMonster, new()
        {
            var mon = Alloc<T>();
            mon.Initialize(this, camp, attr, create, lifeMs);
            if (asBastion) mon.SetAsBastion();
            objs.Add(mon.eId, mon);
            // Summoned-out creations notify with SummonOut; all others notify with Add.
            ClientNotify.obj.Fire(mon, create.isSummonOut ? ClientDisplay.SummonOut : ClientDisplay.Add);
            return mon;
        }
        public FENpc AddNpc(Camp camp, int mId, int coord, int zone)
        {
            // Position and facing come from the map transform whose id equals coord, and the
            // lifetime is zero.
            var trans = Array.Find(this.smap.trans, it => it.id == coord);
            return AddNpc(camp, new AttrInfo(mId), new CreateInfo(null, false, trans.pos, trans.dir, false, zone), 0);
        }
        internal FENpc AddNpc(Camp camp, AttrInfo attr, CreateInfo create, int lifeMs)
        {
            var npc = Alloc<FENpc>();
            npc.Initialize(this, camp, attr, create, lifeMs);
            objs.Add(npc.eId, npc);
            ClientNotify.obj.Fire(npc, create.isSummonOut ? ClientDisplay.SummonOut : ClientDisplay.Add);
            return npc;
        }
        /// <summary>
        /// Takes exactly the same steps as the internal AddNpc.
        /// </summary>
        internal FENpc AddTrump(Camp camp, AttrInfo attr, CreateInfo create, int lifeMs)
        {
            var npc = Alloc<FENpc>();
            npc.Initialize(this, camp, attr, create, lifeMs);
            objs.Add(npc.eId, npc);
            ClientNotify.obj.Fire(npc, create.isSummonOut ? ClientDisplay.SummonOut : ClientDisplay.Add);
            return npc;
        }
        /// <summary>
        /// Monsters and NPCs live in objs, and raxes live in raxes. Any other type is ignored.
        /// </summary>
        public void RmvDriveAI(EntityId eId)
        {
            switch (eId.type) {
            case Obj3DType.Monster:
            case Obj3DType.Npc:
                var obj = objs.Remove(eId);
                if (obj != null) {
                    // The client is notified before Free disposes the object.
                    ClientNotify.obj.Fire(obj, ClientDisplay.Rmv);
                    Free(obj);
                }
                break;
            case Obj3DType.Rax:
                var idx = raxes.FindIndex(it => it.eId == eId);
                if (idx >= 0) {
                    var rax = raxes[idx];
                    raxes.RemoveAt(idx);
                    ClientNotify.obj.Fire(rax, ClientDisplay.Rmv);
                    Free(rax);
                }
                break;
            }
        }
        public FEDriveAIObj Find(EntityId eId)
        {
            // An id for which ! is true returns null without a lookup.
            return !eId ? null : objs.Get(eId);
        }
        public FEDriveAIObj Find(Predicate<FEDriveAIObj> pred)
        {
            return objs.Find(pred);
        }
        public FEDriveAIObj LaserRay(IAttacker caster, cfg.skill skillCfg, FEVector2D dir)
        {
            physic.RayResult rayResult;
            return LaserRay(caster, skillCfg, dir, out rayResult);
        }
        /// <summary>
        /// Casts a ray of fixed length 50 from the caster along dir. Each valid target is tested as
        /// a circle of its logicSize, and the hit with the smallest t, which is the nearest along
        /// the ray, is kept. The strict comparison keeps the first of equal hits. With no hit, the
        /// result is null and rayResult is a default value.
        /// </summary>
        public FEDriveAIObj LaserRay(IAttacker caster, cfg.skill skillCfg, FEVector2D dir, out physic.RayResult rayResult)
        {
            physic.RayResult temp;
            var pos = caster.GetPosition();
            var ray = new physic.Ray(pos, dir.normalized, (FEFixed)50);
            FEDriveAIObj target = null;
            temp = new physic.RayResult();
            objs.ForEach(kv => {
                var obj = kv.Value;
                if (IAttacker.ValidAttack(skillCfg, caster, obj)) {
                    var p = obj.GetPosition();
                    var circle = new physic.Circle(p, obj.entity.logicSize);
                    var result = physic.Collision.Ray(ray, circle);
                    if (result.hit) {
                        if (target == null || result.t < temp.t) {
                            target = obj;
                            temp = result;
                        }
                    }
                }
            });
            rayResult = temp;
            return target;
        }
        /// <summary>
        /// Config lengths are multiplied by FEFixed.Th2, while the fan angle is used as given. The
        /// circle is centred on targetPos, whereas the rectangle and fan start at the caster and
        /// point toward targetPos. Any other scope adds nothing.
        /// </summary>
        public void FindTargets(List<EntityId> targets, IAttacker caster, cfg.skill skillCfg, FEVector2D targetPos)
        {
            switch (skillCfg.target.scope) {
            case cfg.skill.ScopeType.Circle: {
                    var radius = skillCfg.target.sparam [0];
                    FindCircleScope(targets, caster, skillCfg, targetPos, (FEFixed)radius * FEFixed.Th2);
                }
                break;
            case cfg.skill.ScopeType.Rectangle: {
                    var pos = caster.GetPosition();
                    var dir = targetPos - pos;
                    var len = skillCfg.target.sparam [0];
                    var wid = skillCfg.target.sparam [1];

                    var obox = new physic.OrientedBox(pos, dir, (FEFixed)len * FEFixed.Th2, (FEFixed)wid * FEFixed.Th2);
                    FindRectScope(targets, caster, skillCfg, obox);
                }
                break;
            case cfg.skill.ScopeType.Fan: {
                    var pos = caster.GetPosition();
                    var len = skillCfg.target.sparam [0];
                    var ang = skillCfg.target.sparam [1];

                    var fan = new physic.Sector(pos, targetPos - pos, (FEFixed)len * FEFixed.Th2, (FEFixed)ang);
                    FindFanScope(targets, caster, skillCfg, fan);
                }
                break;
            }
        }
        /// <summary>
        /// Only the centre point counts, and the boundary is excluded: with radius 3, a target at
        /// offset (2,2) gives 8 &lt; 9 and is hit, while one at (3,0) gives 9 and is not. Matches
        /// are appended without clearing result.
        /// </summary>
        public void FindCircleScope(List<EntityId> result, IAttacker caster, cfg.skill skillCfg, FEVector2D targetPos, FEFixed radius)
        {
            objs.ForEach(kv => {
                var obj = kv.Value;
                if (IAttacker.ValidAttack(skillCfg, caster, obj)) {
                    if ((obj.GetPosition() - targetPos).sqrMagnitude < radius * radius) {
                        result.Add(obj.eId);
                    }
                }
            });
        }
        /// <summary>
        /// Targets are tested as circles of their logicSize, so a body that only partly overlaps
        /// the box still counts.
        /// </summary>
        public void FindRectScope(List<EntityId> result, IAttacker caster, cfg.skill skillCfg, physic.OrientedBox obox)
        {
            objs.ForEach(kv => {
                var obj = kv.Value;
                if (IAttacker.ValidAttack(skillCfg, caster, obj)) {
                    var p = obj.GetPosition();
                    var circle = new physic.Circle(p, obj.entity.logicSize);
                    if (physic.Collision.CheckCircleAndOrientedBox(circle, obox)) {
                        result.Add(obj.eId);
                    }
                }
            });
        }
        /// <summary>
        /// Only each target's centre point is tested against the sector, with no body size.
        /// </summary>
        public void FindFanScope(List<EntityId> result, IAttacker caster, cfg.skill skillCfg, physic.Sector fan)
        {
            objs.ForEach(kv => {
                var obj = kv.Value;
                if (IAttacker.ValidAttack(skillCfg, caster, obj)) {
                    var p = obj.GetPosition();
                    if (fan.CollidingPoint(p)) {
                        result.Add(obj.eId);
                    }
                }
            });
        }

        private void RunStep(int deltaMs)
        {
            Update(deltaMs);
            // Returns early if the update ended the battle, so that step is never sent or applied.
            if (!running) return;

            if (m_isServer) {
                var curStep = PoolObj<LockStep>.Alloc();

                curStep.stepId = stepId;
                curStep.randSeed = (int)m_rand.persudoSeed;
                // Seed and unique id are stamped before Process applies the step, so they describe
                // the state before these commands run.
                curStep.uId = m_uIdMaker.Get();

                for (int i = 0; i < players.Length; ++i) {
                    var p = players[i];
                    // Players with no queued commands get no entry, and each player's queue is
                    // emptied once copied.
                    if (p.protos.Count > 0) {
                        var pstep = new LockStep.Step { playerId = p.playerId };
                        for (int j = 0; j < p.protos.Count; ++j)
                            pstep.protos.Add(p.protos[j]);
                        p.protos.Clear();
                        curStep.steps.Add(pstep);
                    }
                }

                rc.Cache(curStep);
                for (int i = 0; i < players.Length; ++i) {
                    var p = players[i];
                    // Players still loading are skipped for this step.
                    if (p.loadProgress < 100) continue;
                    helper.Send(p.playerId, rc.buffer, 0, rc.Position);
                }

                Process(curStep);

                PoolObj<LockStep>.Free(curStep);
            } else {
                lockstep = true;
            }
        }
        public void Process(LockStep curStep)
        {
            lockstep = false;
            for (int i = 0; i < curStep.steps.Count; ++i) {
                var pStep = curStep.steps[i];
                for (int j = 0; j < pStep.protos.Count; ++j) {
                    var proto = pStep.protos[j];
                    // On the server, a failing command is logged and the remaining commands still
                    // run; on a client the exception propagates, and that command is then never
                    // freed.
                    if (m_isServer) {
                        try {
                            var fd = helper.CreateImpl(pStep.playerId, proto);
                            fd.Process();
                        } catch (System.Exception e) {
                            Logger.Instance.Error(e.Message, e);
                        }
                    } else {
                        var fd = helper.CreateImpl(pStep.playerId, proto);
                        fd.Process();
                    }

                    NetHelper.factory.Free(proto);
                }
            }
        }
        public void CollectStep(long playerId, object proto)
        {
            // Commands are dropped unless the battle is in the Normal state and preparation has
            // finished.
            if (state != FightState.Normal) return;
            if (m_prepareAnimMs < Global.fight.prepareTime) return;

            var player = FindPlayer(playerId);

            player.CollectStep(proto);
        }
        public void AddBullet(IFEBullet bullet)
        {
            m_bullets.Add(bullet);
        }
        public void RmvBullet(IFEBullet bullet)
        {
            // Matches by reference; an unknown bullet is ignored, and a found one is freed after
            // removal.
            var idx = m_bullets.FindIndex(it => it == bullet);
            if (idx >= 0) {
                m_bullets.RemoveAt(idx);
                Free(bullet);
            }
        }
        internal void FindBOWTargets(List<EntityId> targets, IAttacker caster, IBOW bow, cfg.skill ski)
        {
            for (MapVector<EntityId, FEDriveAIObj>.Node it = objs.First; it != null; it = it.Next) {
                // Only FEMonster objects and derived types such as FEHero can be hit.
                var obj = it.Value as FEMonster;
                if (obj != null && IAttacker.ValidAttack(ski, caster, obj) && bow.Hit(obj)) {
                    targets.Add(obj.eId);
                }
            }
        }
        /// <summary>
        /// The start object is always first in the list. Each hop then takes the first valid object
        /// in objs order that is not yet chained and lies within the radius of the previous link,
        /// not the nearest one. For example, with count 3, if A reaches B, B reaches C and nothing
        /// reaches C, the list is A, B, C and the loop stops early.
        /// </summary>
        internal void FindChainEIds(cfg.skill.Type stype, List<FEDriveAIObj> targets, IAttacker caster, FEDriveAIObj from, cfg.effect eff, int count)
        {
            targets.Add(from);

            var last = from;

            // The radius is built from sparam[0] and 100, and distances are compared squared.
            FEFixed radius = new FEFixed((long)eff.value.sparam[0], 100L);
            FEFixed sqrRadius = radius * radius;

            for (int i = 0; i < count; ++i) {
                var curCount = targets.Count;

                last = objs.Find(next =>
                    IAttacker.ValidAttack(eff.targetType, stype, caster, next) &&
                    !targets.Contains(next) &&
                            (next.GetPosition() - last.GetPosition()).sqrMagnitude < sqrRadius);

                if (last != null) {
                    targets.Add(last);
                } else {
                    return;
                }
            }

        }
        public bool IsHeroUsed(int mId)
        {
            return Array.Exists(players, it => it.hero != null && it.hero.mId == mId);
        }
        /// <summary>
        /// Carries the seed and day given to StartFight.
        /// </summary>
        public garderel.vellabex.GMapGameStartNotify ConvertStart()
        {
            var ret = new garderel.vellabex.GMapGameStartNotify {
                randSeed = m_randSeed,
                dayOfWeek = dayOfWeek,
            };
            return ret;
        }
        /// <summary>
        /// Holds only the most recent emotion id.
        /// </summary>
        List<int> emotions = new List<int>();
        /// <summary>
        /// Broadcasts the emotion. When a non-robot talks after an earlier emotion, the pair is
        /// stored, so a robot's 5 followed by a human's 7 stores Put(7, 5). A first emotion stores
        /// nothing.
        /// </summary>
        internal void TensorFlow(long playerId, int emotionId, bool isRobot)
        {
            Broadcast(new garderel.vellabex.GMapChatNotify { talkerId = playerId, emotionId = emotionId }, 0);
            if (!isRobot && emotions.Count > 0) {
                FERobotLibrary.Put(emotionId, emotions[emotions.Count - 1]);
            }
            emotions.Clear();
            emotions.Add(emotionId);
        }
    }
}
