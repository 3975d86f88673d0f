using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using garderel;
using garderel.simulate;
using garderel.vellabex;
using Net;
using Util;
using Xunit;

namespace Garderel.Tests
{
    /// <summary>
    /// The lock-step fight engine from the shipped data, driven as FightSceneManager drives it: Make,
    /// StartFight, Run in whole steps, Process for each frame in client mode.
    /// </summary>
    public class FightTests
    {
        // What the boot sets before a fight: tables, maps and behaviour trees (once), global params,
        // the message registry and the native AI factory (again if another test replaced them).
        public FightTests()
        {
            Boot.MapsAndAi();
            Global.LoadBinaryZipFile(File.ReadAllBytes(Boot.Data(Global.globalParam)));
            AIScriptManager.factory = new AIScriptManager.NativeImpl();
            var protos = NetHelper.factory as Protos;
            if (protos == null || protos.GetIDUseType(typeof(GMapRaxPlaceReport)) != 101) ProtoReg.Setup();
        }

        const long Blue = 11, Red = 22;
        static readonly int BlueBastion = MapManager.Convert(new FEVector2D(-17, 0)), RedBastion = MapManager.Convert(new FEVector2D(17, 0));

        class Player : IPlayer
        {
            public long playerId { get; set; }
            public Camp camp { get; set; }
            public ProtoDetailPlayer pdp { get; set; }
            public GMapPvpLoadNotify.Robot robot { get; set; }
            public bool linkbroken { get { return false; } }
            public int loadProgress { get { return 100; } }
            public void OnLinkBroken() { }
            public void OnReconnect(int value) { }
            public void SetLoadProgress(int loadProgress) { }
        }

        static Player Human(long id, Camp camp)
        {
            var pdp = new ProtoDetailPlayer { player = new ProtoPlayer { Id = id, name = "p" + id } };
            pdp.soldiers.Add(new ProtoSoldier { mId = 1001 });
            return new Player { playerId = id, camp = camp, pdp = pdp };
        }

        /// <summary>
        /// The room's transport and report handlers, as the server session and the script
        /// handlers give them: bytes sent to each player are kept, reports reach the room's commands.
        /// </summary>
        class Host : IHelper, IProto
        {
            public IFEBattle room;
            public readonly List<KeyValuePair<long, byte[]>> sent = new List<KeyValuePair<long, byte[]>>();
            public readonly List<object> routed = new List<object>();
            long m_playerId;
            object m_proto;

            public void Kickout(long playerId) { }
            public void Send(long playerId, BlockStream bs) { throw new NotSupportedException(); }
            public void Send(long playerId, byte[] buffer, int offset, int length)
            {
                sent.Add(new KeyValuePair<long, byte[]>(playerId, buffer.Skip(offset).Take(length).ToArray()));
            }
            public void Route2(object proto) { routed.Add(proto); }
            public IProto CreateImpl(long playerId, object proto)
            {
                m_playerId = playerId;
                m_proto = proto;
                return this;
            }
            public void Process()
            {
                switch (m_proto)
                {
                    case GMapRaxPlaceReport r: room.RaxPlace(m_playerId, r.idx, r.coord); break;
                    case GMapRaxDestroyReport r: room.RaxDestroy(m_playerId, r.coord); break;
                    case GMapSkillCastReport r: room.CastSki(m_playerId, r.idx, r.coord, r.skiOpt); break;
                    case GMapHeroBuyReport r: room.BuyHero(m_playerId, r.mId); break;
                    case GMapPvpSurrenderReport _: room.Surrender(m_playerId); break;
                }
            }
            public List<object> To(long playerId)
            {
                return sent.Where(kv => kv.Key == playerId).Select(kv => Decode(kv.Value)).ToList();
            }
        }

        static object Decode(byte[] bytes)
        {
            return NetHelper.Decode(new CodeStream(new MemoryStream(bytes)));
        }

        static IFEBattle Start(Host host, bool isServer, int gmapdef, int seed, params IPlayer[] players)
        {
            var room = host.room = IFEBattle.Make(host, isServer, gmapdef, 7, 3, players);
            room.StartFight(seed, 2);
            return room;
        }

        static IFEBattle Start(Host host, int seed)
        {
            return Start(host, true, 1, seed, Human(Blue, Camp.Blue), Human(Red, Camp.Red));
        }

        // Whole steps until the condition holds or the match ends; the first calls pass the start
        // and the prepare time.
        static void RunUntil(IFEBattle room, Func<bool> until)
        {
            while (room.running && !until()) room.Run(IFEBattle.StepInterval);
        }

        static void RunTo(IFEBattle room, int stepId)
        {
            RunUntil(room, () => room.stepId >= stepId);
        }

        static FEPlayerPlace P(IFEBattle room, long id)
        {
            return (FEPlayerPlace)room.players.First(p => p.playerId == id);
        }

        /// <summary>
        /// Plays a client-mode room on frames as FightSceneManager.Process does: each step waits for
        /// its frame (a step without one gets an empty frame), and the frame's random state and id
        /// counter are compared before it is applied. Returns the steps whose values differed.
        /// </summary>
        static List<int> Replay(IFEBattle client, IList<LockStep> frames)
        {
            var mismatches = new List<int>();
            var queue = new Queue<LockStep>(frames);
            while (client.running)
            {
                client.Run(IFEBattle.StepInterval);
                if (!client.lockstep) continue;
                var frame = queue.Count > 0 && queue.Peek().stepId == client.stepId ? queue.Dequeue() : new LockStep { stepId = client.stepId, randSeed = client.____RandSeed(), uId = client.____GetUniqueId() };
                if (frame.randSeed != client.____RandSeed() || frame.uId != client.____GetUniqueId()) mismatches.Add(frame.stepId);
                client.Process(frame);
            }
            return mismatches;
        }

        class Casts : ISkillCast
        {
            public readonly List<FEVector2D> positions = new List<FEVector2D>();
            public int toTargets;
            public void Cast2Targets(EntityId caster, garderel.cfg.skill skillCfg, IList<EntityId> targets) { ++toTargets; }
            public void Cast2Position(EntityId caster, garderel.cfg.skill skillCfg, FEVector2D targetPos) { positions.Add(targetPos); }
            public void HitTargets(IAttacker caster, garderel.cfg.skill skillCfg, IList<EntityId> targets) { }
            public void HitPosition(IAttacker caster, garderel.cfg.skill skillCfg, FEVector2D targetPos, IList<EntityId> targets) { }
            public void GetHurt(EntityId caster, EntityId target, AttackResultType resultType, int damage) { }
            public void ChainHit(garderel.cfg.effect skillCfg, IList<EntityId> targets) { }
            public void PassGate(FEDriveAIObj target) { }
            public void PullBegin(EntityId caster, EntityId target, FEVector2D targetPos, garderel.cfg.effect eff) { }
            public void PullEnd(EntityId caster, EntityId target) { }
        }

        class Match
        {
            public CombatResult result;
            public int stepId, randSeed, uId, redHp, casts;
            public B2DPvpNotify notify;
            public readonly List<string> events = new List<string>();
        }

        static Match Play(int seed)
        {
            var match = new Match();
            var casts = new Casts();
            Action<IObject, ClientDisplay> onObj = (o, d) => match.events.Add(d + " " + o.type + " " + o.mId);
            Action<IFEPlayer, Card, ClientDisplay> onCard = (p, c, d) => match.events.Add("card " + d);
            ClientNotify.obj.Add(onObj);
            ClientNotify.card.Add(onCard);
            ClientNotify.onSkillCast = casts;
            try
            {
                var host = new Host();
                var room = Start(host, seed);
                RunTo(room, 1);
                room.RaxPlace(Blue, 0, 101);
                RunUntil(room, () => false);
                match.result = room.result;
                match.stepId = room.stepId;
                match.randSeed = room.____RandSeed();
                match.uId = room.____GetUniqueId();
                match.redHp = room.players[1].bastion.data.hp.current;
                match.notify = host.routed.OfType<B2DPvpNotify>().Single();
                match.casts = casts.toTargets;
            }
            finally
            {
                ClientNotify.obj.Rmv(onObj);
                ClientNotify.card.Rmv(onCard);
                ClientNotify.onSkillCast = null;
            }
            return match;
        }

        // A match from the shipped data, started from a seed and stepped to its result: the
        // blue rax's soldiers march on the red bastion each round after the first and hurt it, so
        // Blue wins when the rounds run out; the result is reported and display events are seen;
        // the same seed gives the same match.
        [Fact]
        public void MatchPlaysToResultAndRepeats()
        {
            var first = Play(1234);
            Assert.Equal(CombatResult.Blue, first.result);
            Assert.InRange(first.redHp, 1, 2999);
            // Three rounds of 20 s, each rounded up to whole 66 ms steps (its overflow is dropped).
            Assert.Equal(3 * 304, first.stepId);
            Assert.Equal(3, first.notify.roomId);
            Assert.Equal(B2DPvpNotify.State.Done, first.notify.state);
            Assert.Equal(7, first.notify.result.combatId);
            Assert.Equal(first.stepId * IFEBattle.StepInterval / 1000, first.notify.result.time);
            Assert.Equal((int)CombatResult.Blue, first.notify.result.result);
            Assert.Equal(2, first.events.Count(e => e == "Add Monster 5001"));
            Assert.Contains("Add Rax 1001", first.events);
            Assert.Equal(2, first.events.Count(e => e == "Add Monster 1001"));
            Assert.Contains("Die Monster 1001", first.events);
            Assert.Contains("Rmv Monster 1001", first.events);
            Assert.Contains("ObjMoving Monster 1001", first.events);
            Assert.Contains("card Syn", first.events);
            Assert.True(first.casts > 0);

            var again = Play(1234);
            Assert.Equal(first.events, again.events);
            Assert.Equal(new[] { first.stepId, first.randSeed, first.uId, first.redHp }, new[] { again.stepId, again.randSeed, again.uId, again.redHp });
            Assert.NotEqual(first.randSeed, Play(4321).randSeed);
        }

        // Each player command changes the match as its code says.
        [Fact]
        public void PlayerCommandsChangeTheMatch()
        {
            var raxEvents = new List<ClientDisplay>();
            Action<IObject, ClientDisplay> onObj = (o, d) => { if (o.type == Obj3DType.Rax) raxEvents.Add(d); };
            ClientNotify.obj.Add(onObj);
            try
            {
                var room = Start(new Host(), 99);
                RunTo(room, 1);
                var blue = P(room, Blue);
                var red = P(room, Red);
                // Round 0 pays 10 coins and deals five soldier cards costing 3 and the map's fireball.
                Assert.Equal(10, blue.coin);
                Assert.Equal(new[] { 3, 3, 3, 3, 3, 0 }, blue.cards.Select(c => c.cost));
                Assert.Equal(CardType.Ski, blue.cards[5].type);

                // A rax on a slot of the player's own side; a second card on it levels it up to
                // its last level; a card beyond that, or a slot of the other side, is refused.
                room.RaxPlace(Blue, 0, 101);
                Assert.Equal(7, blue.coin);
                Assert.Equal(CardType.None, blue.cards[0].type);
                var rax = room.raxes.Single();
                Assert.Equal(new FEVector2D(-13, -3), rax.GetPosition());
                room.RaxPlace(Blue, 1, 101);
                Assert.Equal(2, rax.attr.lv);
                Assert.Equal(4, blue.coin);
                room.RaxPlace(Blue, 2, 101);
                room.RaxPlace(Blue, 2, 201);
                Assert.Equal(4, blue.coin);
                Assert.Single(room.raxes);

                // Destroying a rax refunds its level's sell value and takes it off the map.
                room.RaxPlace(Red, 0, 201);
                room.RaxDestroy(Red, 201);
                Assert.Equal(10 - 3 + 1, red.coin);
                Assert.Same(rax, room.raxes.Single());
                Assert.Equal(new[] { ClientDisplay.Add, ClientDisplay.Update, ClientDisplay.Add, ClientDisplay.Rmv }, raxEvents);

                // The fireball card lands 100 damage within 3 units of the chosen spot after its
                // cast and hit times.
                room.CastSki(Blue, 5, RedBastion, 0);
                Assert.Equal(CardType.None, blue.cards[5].type);
                // A card whose skill is picked by option keeps the card for an unknown option, and
                // an open event card stays open when its option costs more than the player has.
                var skills = garderel.tab.skill.Inst();
                var events = garderel.tab.revent.Inst();
                skills.RecordDict.Add(9003, new garderel.cfg.skill { id = 9003, type = garderel.cfg.skill.Type.Dec, target = new garderel.cfg.skill._target { spec = garderel.cfg.skill.SpecifyType.SkillManual } });
                events.RecordDict.Add(9004, new garderel.cfg.revent { id = 9004, type = garderel.cfg.revent._Dialog, its = new List<garderel.cfg.revent._Its> {
                    new garderel.cfg.revent._Its { maxT = 9, buyCost = 50, weight = 1, dp = new garderel.cfg.revent._drop { type = (int)DropType.Res, id = 98, count = 1 } } } });
                try
                {
                    blue.cards[0].Reset(CardType.Ski, 9003);
                    room.CastSki(Blue, 0, RedBastion, 9999);
                    Assert.Equal(CardType.Ski, blue.cards[0].type);
                    blue.cards[0].Reset(CardType.REvent, 9004);
                    room.OpenEvent(Blue, 0);
                    room.CloseEvent(Blue, 0, 0);
                    Assert.Equal(CardType.REvent, blue.cards[0].type);
                    blue.cards[0].Clear();
                }
                finally
                {
                    skills.RecordDict.Remove(9003);
                    events.RecordDict.Remove(9004);
                }
                RunTo(room, room.stepId + 10);
                Assert.Equal(2900, red.bastion.data.hp.current);

                // A hero from the tavern appears at the bastion's spawn point for its price, one
                // a player; its charge skill sends it out of its guard.
                room.BuyHero(Red, 2001);
                Assert.Equal(2001, red.hero.mId);
                Assert.Equal(new FEVector2D(14, 0), red.hero.GetPosition());
                Assert.Equal(3, red.coin);
                room.BuyHero(Red, 2002);
                Assert.Equal(2001, red.hero.mId);
                Assert.Equal(FEHero.AS.Bk, red.hero.asstate);
                room.CastHeroSkill(Red, 201);
                RunTo(room, room.stepId + 20);
                Assert.Equal(FEHero.AS.Go, red.hero.asstate);

                // A bought level pays for the experience still missing and uses it up.
                red.hero.GetExp(30);
                int coin = red.coin;
                room.BuyHeroLv(Red);
                Assert.Equal(coin - 2, red.coin);
                Assert.Equal(0, red.hero.exp);
                room.BuyHeroLv(Blue);
                Assert.Null(blue.hero);

                // Round 1 pays its 5 coins, plus 1 for every 10 kept (none on 4).
                RunUntil(room, () => ((FEBattlePvpMulti)room).round == 1);
                Assert.Equal(4 + 5, blue.coin);

                // Surrender kills the player's bastion, and the match ends on that step.
                int step = room.stepId;
                room.Surrender(Blue);
                RunUntil(room, () => false);
                Assert.Equal(step + 1, room.stepId);
                Assert.Equal(CombatResult.Red, room.result);
                Assert.Equal(PlayerResult.Win, IFEBattle.GetResult(room.result, Camp.Red));
            }
            finally
            {
                ClientNotify.obj.Rmv(onObj);
            }
        }

        static List<LockStep> Frames(Host host, long playerId)
        {
            return host.To(playerId).OfType<LockStep>().ToList();
        }

        // The server's match: blue's reports through CollectStep (one in the prepare time,
        // dropped; two in one step, the last counts), red's fireball on the blue bastion, red's
        // link lost and back.
        static IFEBattle ServerMatch(Host host, List<object> resent)
        {
            var room = Start(host, 555);
            RunUntil(room, () => room.state == FightState.Normal);
            room.CollectStep(Blue, new GMapRaxPlaceReport { idx = 0, coord = 101 });
            RunTo(room, 1);
            room.CollectStep(Blue, new GMapRaxPlaceReport { idx = 0, coord = 101 });
            room.CollectStep(Blue, new GMapRaxPlaceReport { idx = 1, coord = 102 });
            RunTo(room, 2);
            room.CollectStep(Red, new GMapSkillCastReport { idx = 5, coord = BlueBastion });
            RunTo(room, 3);
            room.OnLinkBroken(Red);
            room.CollectStep(Red, new GMapRaxPlaceReport { idx = 0, coord = 201 });
            RunTo(room, 40);
            int before = host.sent.Count;
            room.OnReconnect(Red, 2);
            resent.AddRange(host.sent.Skip(before).Select(kv => Decode(kv.Value)));
            RunUntil(room, () => false);
            return room;
        }

        // The server collects reports into one frame a step, sends it to every loaded player
        // and applies it; a client-mode room fed those frames replays the same match, checking the
        // random state and id counter of each frame.
        [Fact]
        public void ServerFramesReplayOnClient()
        {
            var host = new Host();
            var server = ServerMatch(host, new List<object>());
            Assert.Equal(new[] { 102, 201 }, server.raxes.Select(r => r.coord));
            Assert.Equal(2900, P(server, Blue).bastion.data.hp.current);

            var frames = Frames(host, Blue);
            Assert.Equal(Enumerable.Range(1, server.stepId - 1), frames.Select(f => f.stepId));
            Assert.Equal(new[] { 2, 3, 4 }, frames.Where(f => f.steps.Count > 0).Select(f => f.stepId));
            Assert.True(host.To(Red).OfType<LockStep>().Count() < frames.Count);

            var client = Start(new Host(), false, 1, 555, Human(Blue, Camp.Blue), Human(Red, Camp.Red));
            Assert.Empty(Replay(client, frames));
            Assert.Equal(server.result, client.result);
            Assert.Equal(server.stepId, client.stepId);
            Assert.Equal(server.____RandSeed(), client.____RandSeed());
            Assert.Equal(server.____GetUniqueId(), client.____GetUniqueId());
            Assert.Equal(server.players.Select(p => p.bastion.data.hp.current), client.players.Select(p => p.bastion.data.hp.current));

            // A frame the client gets wrong (one report more) shows on the next frame's id counter.
            frames = Frames(host, Blue);
            frames[9].steps.Add(new LockStep.Step { playerId = Red, protos = { new GMapRaxPlaceReport { idx = 1, coord = 202 } } });
            var wrong = Start(new Host(), false, 1, 555, Human(Blue, Camp.Blue), Human(Red, Camp.Red));
            Assert.Equal(frames[10].stepId, Replay(wrong, frames).First());

            // A client runs one step a frame, however much time one call brings.
            var slow = Start(new Host(), false, 1, 555, Human(Blue, Camp.Blue), Human(Red, Camp.Red));
            while (!slow.lockstep) slow.Run(IFEBattle.StepInterval);
            slow.Process(new LockStep { stepId = slow.stepId });
            int at = slow.stepId;
            slow.Run(IFEBattle.StepInterval * 3);
            Assert.Equal(at + 1, slow.stepId);
        }

        // A player back from a lost link gets the cached blocks of frames that reach past the
        // step it names, then the latest frame marked as a resync; a rejoin from step 0 gets the
        // start notice and every block.
        [Fact]
        public void ReconnectResendsCachedFrames()
        {
            var host = new Host();
            var resent = new List<object>();
            var room = ServerMatch(host, resent);
            var cached = Assert.IsType<LockStepReconnect>(resent[0]);
            Assert.Equal(new[] { 2, 3, 4 }, cached.steps.Select(f => f.stepId));
            var resync = Assert.IsType<LockStep>(resent[1]);
            Assert.True(resync._tagResync);
            Assert.Equal(40, resync.stepId);
            Assert.Equal(2, resent.Count);

            int before = host.sent.Count;
            room.OnLinkBroken(Red);
            room.OnReconnect(Red, 5);
            Assert.True(Assert.IsType<LockStep>(Decode(host.sent.Last().Value))._tagResync);
            Assert.Equal(before + 1, host.sent.Count);

            before = host.sent.Count;
            room.OnLinkBroken(Red);
            room.OnReconnect(Red, 0);
            Assert.IsType<GMapPvpLoadNotify>(Decode(host.sent[before].Value));
            room.UpdateLoadProgress(Red, 100);
            var all = host.sent.Skip(before + 1).Select(kv => Decode(kv.Value)).ToList();
            Assert.Equal(555, Assert.IsType<GMapGameStartNotify>(all[0]).randSeed);
            Assert.Equal(new[] { 2, 3, 4 }, ((LockStepReconnect)all[1]).steps.Select(f => f.stepId));
        }

        // The replay written by VideoSave decodes to the map, the players, the seed and the
        // frames with reports, and replays to the same match.
        [Fact]
        public void VideoSaveWritesReplayThatDecodes()
        {
            var host = new Host();
            var server = ServerMatch(host, new List<object>());
            byte[] video;
            try
            {
                IFEBattle.VideoSave(server, new CodeStream(new MemoryStream()));
                video = File.ReadAllBytes("video.bin");
            }
            finally
            {
                File.Delete("video.bin");
            }
            var s = new CodeStream(new MemoryStream(video));
            Assert.Equal(1, s.ReadInt32());
            var players = new List<IPlayer>();
            for (int n = s.ReadInt32(); n > 0; --n)
            {
                var pdp = new GMapPvpLoadNotify.Pdp();
                pdp.Read(s);
                players.Add(new Player { playerId = pdp.pdp.player.Id, camp = (Camp)pdp.camp, pdp = pdp.pdp });
            }
            Assert.Equal(new[] { Blue, Red }, players.Select(p => p.playerId));
            int seed = s.ReadInt32();
            var frames = new List<LockStep>();
            for (int n = s.ReadInt32(); n > 0; --n)
                frames.AddRange(((LockStepReconnect)Decode(s.ReadBytes())).steps);
            Assert.Equal(new[] { 2, 3, 4 }, frames.Select(f => f.stepId));

            var replay = Start(new Host(), false, 1, seed, players.ToArray());
            Assert.Empty(Replay(replay, frames));
            Assert.Equal(server.result, replay.result);
            Assert.Equal(server.____GetUniqueId(), replay.____GetUniqueId());
        }

        // The unit API for AI scripts: a unit's cast at a chosen spot fires once, there.
        [Fact]
        public void UnitCastAtPositionFiresOnce()
        {
            var casts = new Casts();
            ClientNotify.onSkillCast = casts;
            try
            {
                var room = Start(new Host(), 5);
                RunTo(room, 1);
                var target = new FEVector2D(17, 0);
                room.players[0].bastion.CastSki(CSingleton<garderel.tab.skill>.Inst().Find(301), target, FEVector2D.right);
                Assert.Equal(new[] { target }, casts.positions);
                RunTo(room, room.stepId + 10);
                Assert.Equal(2900, room.players[1].bastion.data.hp.current);

                // Buffs on a unit: a max-hp buff raises max hp while it lasts, a second copy of a
                // buff kept once replaces the first and tells listeners of both, and a resist buff
                // adds to the unit's own resist on every recount without changing it.
                var effects = garderel.tab.effect.Inst();
                var any = effects.Find(3001).targetType;
                effects.RecordDict.Add(9001, new garderel.cfg.effect { id = 9001, targetType = any, duration = 5000, overlapped = 1, value = new garderel.cfg._effValue { type = EffectType.HpMax, sparam = new[] { 100 } } });
                effects.RecordDict.Add(9002, new garderel.cfg.effect { id = 9002, targetType = any, duration = 5000, value = new garderel.cfg._effValue { type = EffectType.DebuffResist, sparam = new[] { 50, 4 } } });
                try
                {
                    var unit = room.players[0].bastion;
                    var told = new Told();
                    unit.buff.listeners.Add(told);
                    unit.entity.BaseEntity.debufResists.Add(new AttributeValue._Resist { type = 4, vp = _VP.New(0, 10) });
                    unit.buff.ToMe(new[] { 9001 }, null, 0);
                    Assert.Equal(3100, unit.data.hp.max);
                    unit.buff.ToMe(new[] { 9001 }, null, 0);
                    Assert.Equal(new[] { "add 9001", "rmv 9001", "add 9001" }, told.lines);
                    unit.buff.ToMe(new[] { 9002 }, null, 0);
                    unit.buff.ToMe(new[] { 9001 }, null, 0);
                    Assert.Equal(60, unit.data.debufResists.Single(r => r.type == 4).vp.value);
                    Assert.Equal(10, unit.entity.BaseEntity.debufResists.Single().vp.value);
                }
                finally
                {
                    effects.RecordDict.Remove(9001);
                    effects.RecordDict.Remove(9002);
                }
            }
            finally
            {
                ClientNotify.onSkillCast = null;
            }
        }

        class Told : IBuffListener
        {
            public readonly List<string> lines = new List<string>();
            public void OnClear() { lines.Add("clear"); }
            public void OnAdd(garderel.cfg.effect buff) { lines.Add("add " + buff.id); }
            public void OnRmv(garderel.cfg.effect buff) { lines.Add("rmv " + buff.id); }
        }

        // Idle reports for a map and time from a seed: one draw per interval, from the map's
        // logs and those for every map, an empty text drawn but not shown; a zero interval in the
        // config counts as one minute.
        [Fact]
        public void HangUpReportsFromSeed()
        {
            var result = new HangUpLogic.Result();
            HangUpLogic.GetResult(1, 77, new List<int>(), 0, 125, result);
            Assert.Equal(480, result.maxTimeMin);
            Assert.Equal(30, result.intervalMin);
            Assert.Equal(new[] { 1, 1, 3, 1 }, result.logs.Select(l => l.id));
            HangUpLogic.GetResult(1, 77, null, 0, 29, result);
            Assert.Empty(result.logs);

            HangUpLogic.GetResult(2, 77, null, 0, 3, result);
            Assert.Equal(1, result.intervalMin);
            Assert.Equal(new[] { 3, 4 }, result.logs.Select(l => l.id));
        }

        // Idle events from a seed, newest report first: each lives lifeMin from its report,
        // events without a task and ended ones are left out, no event twice, three at most.
        [Fact]
        public void HangUpEventsFromSeed()
        {
            long start = 1000000, now = start + 3 * 3600;
            var events = new List<HangUpEventNotify.Event>();
            HangUpLogic.UpdateEvent(2, start, now, events);
            Assert.Equal(new[] { "1:" + (start + 5 * 1800 + 120 * 60), "3:" + (start + 4 * 1800 + 90 * 60) }, events.Select(e => e.id + ":" + e.endTime));

            events = new List<HangUpEventNotify.Event> {
                new HangUpEventNotify.Event { id = 9, endTime = now }, new HangUpEventNotify.Event { id = 8, endTime = now + 1 }, new HangUpEventNotify.Event { id = 7, endTime = now + 1 } };
            HangUpLogic.UpdateEvent(2, start, now, events);
            Assert.Equal(new[] { 8, 7, 1 }, events.Select(e => e.id));
        }

        class Leaf : BehaviorTree.Process
        {
            public string id;
            public List<string> log;
            public BehaviorTree.INode.Result result = BehaviorTree.INode.Result.Running;
            protected override void Enter() { log.Add("+" + id); }
            protected override void Exit() { log.Add("-" + id); }
            protected override BehaviorTree.INode.Result Execute(int deltaMs) { log.Add(id); return result; }
        }

        class Flag : BehaviorTree.ICondition
        {
            public bool on = true;
            public bool Check() { return on; }
        }

        static T Tree<T>(params BehaviorTree.INode[] children) where T : BehaviorTree.INode, new()
        {
            var n = new T();
            n.Add(children);
            return n;
        }

        static void Tick(BehaviorTree.INode tree)
        {
            if (tree.Evaluate()) tree.Update(0);
        }

        // The composites a unit's tree is built of, as FEDriveAIObj ticks them (Evaluate, then
        // Update): a priority selector lets a higher child preempt and tears the lower one down; a
        // priority finish keeps its child until it ends; a sequence walks its children in order;
        // parallels end on the first or the last child.
        [Fact]
        public void BehaviourTreeComposites()
        {
            var log = new List<string>();
            var high = new Flag();
            var a = new Leaf { id = "a", log = log, cond = high };
            var b = new Leaf { id = "b", log = log };
            var selector = Tree<BehaviorTree.PrioritySelector>(a, b);
            Tick(selector);
            high.on = false;
            Tick(selector);
            high.on = true;
            Tick(selector);
            Assert.Equal(new[] { "+a", "a", "-a", "+b", "b", "-b", "+a", "a" }, log);

            log.Clear();
            var finish = Tree<BehaviorTree.PriorityFinish>(a = new Leaf { id = "a", log = log, cond = high = new Flag { on = false } }, b = new Leaf { id = "b", log = log });
            Tick(finish);
            high.on = true;
            Tick(finish);
            b.result = BehaviorTree.INode.Result.Ended;
            Tick(finish);
            Tick(finish);
            Assert.Equal(new[] { "+b", "b", "b", "b", "-b", "+a", "a" }, log);

            log.Clear();
            var seq = Tree<BehaviorTree.Sequence>(a = new Leaf { id = "a", log = log, result = BehaviorTree.INode.Result.Ended }, b = new Leaf { id = "b", log = log, result = BehaviorTree.INode.Result.Ended });
            Assert.Equal(BehaviorTree.INode.Result.Running, seq.Update(0));
            Assert.Equal(BehaviorTree.INode.Result.Ended, seq.Update(0));
            a.cond = new Flag { on = false };
            Assert.False(seq.Evaluate());
            Assert.Equal(new[] { "+a", "a", "-a", "+b", "b", "-b" }, log);

            a = new Leaf { id = "a", log = log, result = BehaviorTree.INode.Result.Ended };
            b = new Leaf { id = "b", log = log };
            Assert.Equal(BehaviorTree.INode.Result.Ended, Tree<BehaviorTree.ParallelOr>(b, a).Update(0));
            var and = Tree<BehaviorTree.ParallelAnd>(a, b);
            Assert.Equal(BehaviorTree.INode.Result.Running, and.Update(0));
            b.result = BehaviorTree.INode.Result.Ended;
            Assert.Equal(BehaviorTree.INode.Result.Ended, and.Update(0));
        }

        // Trees built from AIManager's descriptions for a unit: composites, negated
        // conditions and params from the XML, a freed tree handed out again bound to the next
        // unit; unknown names are refused.
        [Fact]
        public void AiBuildsTreesFromDescriptions()
        {
            var zip = new MemoryStream();
            using (var z = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(zip))
            {
                foreach (var t in new[] {
                    "fight_alive|<Root Type=\"Sequence\" Cond=\"!IsStateDead\" Param=\"restTime=2|5\"><a Action=\"IdleAction\"/><b Action=\"DieAction\"/></Root>",
                    "fight_badAction|<Root Type=\"Sequence\"><a Action=\"FollowAction\"/></Root>",
                    "fight_badType|<Root Type=\"Random\"><a Action=\"IdleAction\"/></Root>" })
                {
                    var parts = t.Split('|', 2);
                    z.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(parts[0] + ".xml"));
                    byte[] xml = System.Text.Encoding.UTF8.GetBytes(parts[1]);
                    z.Write(xml, 0, xml.Length);
                }
            }
            AIManager.Inst().LoadBinaryZipFile(zip.ToArray(), null);

            var room = Start(new Host(), 8);
            var blue = room.players[0].bastion;
            var tree = room.ai.Alloc(blue, "fight_alive");
            Assert.IsType<BehaviorTree.Sequence>(tree);
            Assert.Equal(new[] { typeof(IdleAction), typeof(DieAction) }, tree.children.Select(c => c.GetType()));
            Assert.Equal("2|5", tree.param.Single(kv => kv.Key == "restTime").Value);
            Assert.True(tree.Evaluate());
            Assert.Equal(BehaviorTree.INode.Result.Running, tree.Update(0));
            blue.DeltaHp(-1000000, null, 0, false);
            Assert.False(tree.Evaluate());

            room.ai.Free(tree);
            var red = room.players[1].bastion;
            Assert.Same(tree, room.ai.Alloc(red, "fight_alive"));
            Assert.True(tree.Evaluate());

            // A patrol keeps running, so the unit keeps walking between ticks.
            var patrol = new PatrolLoopAndRestEverySec { param = new List<KeyValuePair<string, string>> { new("patrolTime", "1|2"), new("restTime", "1|2") } };
            patrol.Bind(red);
            Assert.Equal(BehaviorTree.INode.Result.Running, patrol.Update(0));
            Assert.Equal(FEDriveAIObj.MoveType.Move, red.moveType);

            Assert.Throws<KeyNotFoundException>(() => room.ai.Alloc(red, "fight_badAction"));
            Assert.Throws<Exception>(() => room.ai.Alloc(red, "fight_badType"));
        }

        // A robot player from its robot rows: its detail record from the robot table, cards
        // and coins from the robotAI row of its difficulty (or of one drawn from robotDiff when
        // it has none); the looper does nothing, so the robot only plays what it is told.
        [Fact]
        public void RobotPlayerFromItsRows()
        {
            Func<int, IFEBattle> match = diff => Start(new Host(), true, 1, 5, Human(Blue, Camp.Blue),
                new Player { camp = Camp.Red, robot = new GMapPvpLoadNotify.Robot { uId = 33, mId = 1, diff = diff } });
            var room = match(1);
            var robot = P(room, 33);
            Assert.Equal("机器人", robot.pdp.player.name);
            Assert.Equal(4, robot.pdp.player.pvp);
            Assert.Equal(1001, robot.pdp.soldiers.Single().mId);
            Assert.Equal(10, robot.coin);
            Assert.Equal(Enumerable.Repeat(1001, 5), robot.cards.Take(5).Select(c => c.value));

            room = match(0);
            robot = P(room, 33);
            Assert.Equal(5, robot.coin);
            room.RaxPlace(33, 0, 201);
            RunUntil(room, () => false);
            Assert.Equal(201, room.raxes.Single().coord);
            Assert.Equal(5 - 3 + 2 + 2, robot.coin);
            Assert.Equal(CombatResult.Red, room.result);
        }

        // The tavern lists the week's free heroes in order on a Machine map and shuffled by
        // the room's seed and the player elsewhere; a hero in play is listed but cannot be bought.
        [Fact]
        public void TavernListsHeroes()
        {
            var room = Start(new Host(), 5);
            var blue = P(room, Blue);
            Func<IFEBattle, FEPlayerPlace, string> list = (r, p) => string.Join(",", r.tavern.GetHeros(p).Select(h => h.mId + (h.valid ? "" : "x")));
            Assert.Equal("2001,2002", list(room, blue));
            room.BuyHero(Red, 2001);
            Assert.Equal("2001x,2002", list(room, blue));
            room.BuyHero(Blue, 2001);
            Assert.Null(blue.hero);
            room.BuyHero(Blue, 2002);
            Assert.Equal(2002, blue.hero.mId);

            room = Start(new Host(), true, 3, 5, Human(Blue, Camp.Blue), Human(Red, Camp.Red));
            Assert.Equal("2002,2001", list(room, P(room, Blue)));
            Assert.Equal("2001,2002", list(room, P(room, Red)));
        }

        // A map that lists waves gets a level: the first wave's emitters and paths come up at
        // the start with its mission; a done mission moves the level to the next wave, which stays
        // there while its mission is open. A map without waves has no level.
        [Fact]
        public void PveWavesAdvanceOnMissions()
        {
            Assert.Null(Start(new Host(), 3).level);

            var room = Start(new Host(), true, 2, 3, Human(Blue, Camp.Blue), Human(Red, Camp.Red));
            var done = new List<int>();
            room.mmgr.onMissionUpdate.Add(m => { if (m.status == Mission.Status.Done) done.Add(room.timeMs); });
            var level = room.level;
            Assert.Equal(0, level.index);
            Assert.Equal(10000, level.emitMaxMs);
            Assert.Equal(new[] { new FEVector2D(-14, 0), new FEVector2D(14, 0) }, room.GetPathDef(1).points);
            var first = room.mmgr.Find(m => true);
            Assert.Equal(Mission.Status.Doing, first.status);

            RunUntil(room, () => room.timeMs >= 5000);
            Assert.Equal(new[] { 16 * IFEBattle.StepInterval }, done);
            Assert.Equal(1, level.index);
            Assert.Equal(done[0], level.enterAtMs);
            Assert.Equal(20000, level.emitMaxMs);
            Assert.Null(room.mmgr.Find(first.uId));
            var second = room.mmgr.Find(m => true);
            Assert.Equal(1, second.clues.Single().progress.max);

            RunUntil(room, () => false);
            Assert.Equal(1, level.index);
            Assert.Equal(Mission.Status.Doing, second.status);
        }

        // The level's emitters add monsters of their pools at their path's start, facing along
        // it: one for each of a seq's count, each seq tickMs after the one before, while fewer than
        // the limit from that emitter are alive; a looping emitter starts its seqs over after its
        // duration. The shipped second wave's emitter gives 3 a second up to its limit of 10.
        [Fact]
        public void PveEmittersAddMonstersOnTheirPaths()
        {
            var emitters = garderel.tab.monsterEmitter.Inst();
            var seqs = new[] { new garderel.cfg.monsterEmitter._seq { tickMs = 500, count = 1 }, new garderel.cfg.monsterEmitter._seq { tickMs = 1000, count = 2 } };
            emitters.RecordDict.Add(9, new garderel.cfg.monsterEmitter { id = 9, durationMs = 2000, loop = true, seqs = seqs, pools = emitters.Find(2).pools, limit = new RangeValue(0, 100) });
            var room = Start(new Host(), true, 2, 3, Human(Blue, Camp.Blue), Human(Red, Camp.Red));
            var starts = new HashSet<string>();
            Action<IObject, ClientDisplay> onObj = (o, d) => { if (d == ClientDisplay.Add && o is FEMonster m) starts.Add(m.mId + " " + m.GetPosition() + " " + m.GetDirection()); };
            var seen = new HashSet<EntityId>();
            var emitted = new List<string>();
            int most = 0;
            ClientNotify.obj.Add(onObj);
            try
            {
                room.level.TryAdd(9, new[] { 1 }, 0);
                while (room.timeMs < 6000)
                {
                    room.Run(IFEBattle.StepInterval);
                    int alive = 0;
                    room.objs.ForEach(it => {
                        var m = it.Value as FEMonster;
                        if (m == null || m._emitterId == 0) return;
                        if (m._emitterId == 2) ++alive;
                        if (seen.Add(m.eId)) emitted.Add(m._emitterId + "@" + room.timeMs);
                    });
                    most = Math.Max(most, alive);
                }
            }
            finally
            {
                ClientNotify.obj.Rmv(onObj);
                emitters.RecordDict.Remove(9);
            }
            Assert.Equal(new[] { "1001 -14,0 1,0" }, starts);
            Assert.Equal(new[] { "9@528", "9@1518", "9@1518", "2@2046", "2@2046", "2@2046", "9@2508", "2@3036", "2@3036", "2@3036",
                "9@3564", "9@3564", "2@4026", "2@4026", "2@4026", "9@4554", "2@5016", "9@5544", "9@5544" }, emitted);
            Assert.Equal(10, most);
        }

        // Missions: one clue per finish config, done when every clue reaches its value, checked
        // once a second and when the fight stops; a reset puts a mission back and tells listeners
        // only when something changed; no configs, no mission.
        [Fact]
        public void MissionRules()
        {
            var room = Start(new Host(), 3);
            var mmgr = room.mmgr;
            var fired = new List<string>();
            mmgr.onMissionUpdate.Add(m => fired.Add(m.uId + " " + m.status));
            Assert.Equal(-1, mmgr.Add(null, -1, null));
            int now = mmgr.Add("a", Blue, null, new garderel.cfg._finish { type = 1, value = 0 });
            int later = mmgr.Add("b", Blue, null, new garderel.cfg._finish { type = 1, value = 0 }, new garderel.cfg._finish { type = 2, value = 3 });
            mmgr.OnLockStepUpdate(999);
            Assert.Empty(fired);
            mmgr.OnLockStepUpdate(1);
            Assert.Equal(new[] { now + " Done" }, fired);
            mmgr.Reset(now);
            mmgr.Reset(later);
            Assert.Equal(new[] { now + " Done", now + " Doing" }, fired);
            mmgr.CheckWhenStopFight();
            Assert.Equal(now + " Done", fired.Last());
            Assert.Equal(Mission.Status.Doing, mmgr.Find(later).status);
            Assert.Equal("b", mmgr.Find(later).attachValue);
        }

        class Order { public string name; }
        class Pay { public int coin; }

        class OrderExe : ICmdExeImpl<Order>
        {
            public List<string> log;
            public override bool Check() { log.Add("check " + cmd.name); return true; }
            public override void Run(Action whenFinish) { log.Add("run " + cmd.name); if (whenFinish != null) whenFinish(); }
        }

        class PayExe : ICmdExeImpl<Pay>
        {
            public List<string> log;
            public int wallet;
            public override bool Check() { log.Add("check " + cmd.coin); return wallet >= cmd.coin; }
            public override void Run(Action whenFinish) { log.Add("run " + cmd.coin); wallet -= cmd.coin; if (whenFinish != null) whenFinish(); }
        }

        // The command bus runs commands in order through the executor registered for their
        // type, calling back once after the last; checked runs go all or nothing.
        [Fact]
        public void CommandBusRegistersChecksAndRuns()
        {
            var log = new List<string>();
            var bus = new CommandManager();
            var pay = new PayExe { log = log, wallet = 5 };
            bus.Register(typeof(Order), new OrderExe { log = log });
            bus.Register(typeof(Pay), pay);
            int finished = 0;
            bus.Exe(() => ++finished, new Order { name = "a" }, new Pay { coin = 2 }, new Order { name = "b" });
            Assert.Equal(new[] { "run a", "run 2", "run b" }, log);
            Assert.Equal(1, finished);

            log.Clear();
            bus.CheckBeforeExe(() => ++finished, new Order { name = "c" }, new Pay { coin = 4 });
            Assert.Equal(new[] { "check c", "check 4" }, log);
            Assert.Equal(3, pay.wallet);
            Assert.Equal(1, finished);
            bus.CheckBeforeExe(() => ++finished, new Order { name = "d" }, new Pay { coin = 3 });
            Assert.Equal(0, pay.wallet);
            Assert.Equal(2, finished);

            Assert.Throws<KeyNotFoundException>(() => bus.Exe(new Pay(), "unknown"));
            Assert.Throws<ArgumentException>(() => bus.Register(typeof(Pay), pay));
        }

        // Two commands of one type share their executor, yet each is checked and run as itself.
        [Fact]
        public void CheckedRunTakesEachCommandOfOneType()
        {
            var log = new List<string>();
            var bus = new CommandManager();
            var pay = new PayExe { log = log, wallet = 4 };
            bus.Register(typeof(Pay), pay);
            bus.CheckBeforeExe(new Pay { coin = 1 }, new Pay { coin = 2 });
            Assert.Equal(new[] { "check 1", "check 2", "run 1", "run 2" }, log);
            Assert.Equal(1, pay.wallet);
        }
    }
}
