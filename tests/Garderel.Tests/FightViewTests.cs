using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using garderel;
using garderel.cfg;
using garderel.simulate;
using garderel.vellabex;
using Net;
using UnityEngine;
using Util;
using Xunit;

namespace Garderel.Tests
{
    /// <summary>
    /// The fight view: FightSceneManager playing a match in the player loop, with the unit views it
    /// builds from ClientNotify, and the effects those views play.
    /// </summary>
    public class FightViewTests
    {
        const long Me = 11, Foe = 22;

        public FightViewTests()
        {
            Boot.Client();
        }

        // One frame as the player plays it with GameManager.Update in it.
        static void Frame()
        {
            UnityEngine.Player.Frame();
            Util.TimerManager.Inst().Update();
            Util.Coroutine.manager.Update();
        }

        class Handler : IProto
        {
            public Action act;
            public void Process() { act(); }
        }

        static void Handle<T>(Action<T> act)
        {
            ProtoImpls.manager.Register(typeof(T), (proto, arg) => new Handler { act = () => act((T)proto) });
        }

        // The scripts' 2D layer: a health bar has its "bar", a level badge its sprite.
        internal class Area : IArea2D
        {
            public readonly List<GameObject> made = new List<GameObject>();
            public GameObject Add3DObj(string name)
            {
                var go = new GameObject(name);
                new GameObject("bar").transform.parent = go.transform;
                go.AddComponent<html.Sprite3D>();
                made.Add(go);
                return go;
            }
            public void Rmv3DObj(GameObject obj) { UnityEngine.Object.Destroy(obj); }
        }

        static GMapPvpLoadNotify.Pdp Pdp(long id, Camp camp)
        {
            var pdp = new ProtoDetailPlayer { player = new ProtoPlayer { Id = id, name = "p" + id } };
            pdp.soldiers.Add(new ProtoSoldier { mId = 1001 });
            return new GMapPvpLoadNotify.Pdp { camp = (int)camp, pdp = pdp, loadingProgress = 100 };
        }

        // The local match against the machine (gmapdef 1) from the shipped data, as
        // the client plays it: PveSync through the in-process channel to the load handler, the
        // start, then frames. Views come for the two bastions, the placed rax and its soldiers as
        // they are added; soldier views follow their units to the red bastion; the hurt bastion's
        // health bar shows its hp; dead soldiers' views go with their units; Blue's result is
        // reported, and leaving the scene releases every view.
        [Fact]
        public void FightViewPlaysLocalMatchToResult()
        {
            var fsm = FightSceneManager.Inst();
            var area = new Area();
            var roots = new Dictionary<EntityId, GameObject>();
            var removed = new List<EntityId>();
            var wrong = new List<string>();
            IFEBattle result = null;
            Action<IObject, ClientDisplay> check = (o, d) =>
            {
                var view = fsm.Find(o.eId);
                if (d == ClientDisplay.Add || d == ClientDisplay.SummonOut)
                {
                    if (view == null || !view.obj) wrong.Add(d + " " + o.mId);
                    else roots[o.eId] = view.root;
                }
                if (d == ClientDisplay.Rmv && view != null) wrong.Add("kept " + o.mId);
                if (d == ClientDisplay.Rmv) removed.Add(o.eId);
            };
            Action<IFEBattle> onResult = b => result = b;

            ProtoImpls.manager.Unregister();
            Handle<GMapPvpLoadNotify>(MMOWatcher.Inst().LoadSync);
            Handle<LockStep>(step => { });
            Handle<B2DPvpNotify>(n => fsm.OnNotifyFightResult());
            AuthModule.Inst().PlayerSync(new garderel.Player { id = Me });
            ClientNotify.onSkillCast = fsm;
            FightSceneManager.d2Root = area;
            fsm.onResult.Add(onResult);
            try
            {
                fsm.Enter();
                ClientNotify.obj.Add(check);
                fsm.PveSync(1, new List<GMapPvpLoadNotify.Pdp> { Pdp(Me, Camp.Blue), Pdp(Foe, Camp.Red) });
                Assert.Equal(PvpState.Loading, MMOWatcher.Inst().state);
                fsm.StartFight(new GMapGameStartNotify { randSeed = 1234, dayOfWeek = 2 }, e => e);
                Assert.Equal(PvpState.Fighting, MMOWatcher.Inst().state);
                Assert.Equal(new[] { -17f, 17f }, fsm.objs.Select(v => v.transform.position.x).OrderBy(x => x));
                var red = fsm.mod.players[1].bastion;
                var redBar = area.made.Single(go => go.name == "m_blood04").transform;

                // Each frame hands the fight a whole lock-step interval.
                Time.timeScale = 1000;
                float farthest = -20, lag = 0;
                bool barShown = false;
                for (int i = 0; i < 2000 && result == null; ++i)
                {
                    int hp = red.data.hp.current;
                    Frame();
                    if (fsm.mod.stepId >= 1 && fsm.mod.raxes.Count == 0) fsm.mod.RaxPlace(Me, 0, 101);
                    foreach (var view in fsm.objs.OfType<DriveAIObj>().Where(v => v.value.mId == 1001 && v.value.AllNotExist(PlayerState.Dead)))
                    {
                        var pos = view.value.GetPosition();
                        lag = Math.Max(lag, (view.transform.position - new Vector3((float)pos.x, 0, (float)pos.y)).magnitude);
                        farthest = Math.Max(farthest, view.transform.position.x);
                    }
                    // The bar shows the hp the frame started with (views update before the steps run).
                    barShown |= redBar.gameObject.activeSelf;
                    if (hp < red.data.hp.max)
                        Assert.Equal((float)hp / red.data.hp.max, redBar.Find("bar").localScale.x, 4);
                }

                Assert.Empty(wrong);
                Assert.Same(fsm.mod, result);
                Assert.Equal(CombatResult.Blue, result.result);
                Assert.Contains(roots.Keys, id => id.type == Obj3DType.Rax);
                Assert.Equal(4, roots.Keys.Count(id => id.type == Obj3DType.Monster));
                Assert.InRange(farthest, 12f, 17f);
                Assert.InRange(lag, 0f, 1f);
                Assert.True(barShown);
                Assert.NotEmpty(removed);
                Assert.All(removed, id => Assert.False(roots[id]));
            }
            finally
            {
                Time.timeScale = 1;
                ClientNotify.obj.Rmv(check);
                fsm.onResult.Rmv(onResult);
                fsm.Leave();
                FightSceneManager.d2Root = null;
                ClientNotify.onSkillCast = null;
                ProtoImpls.manager.Unregister();
            }
            Frame();
            Assert.Empty(fsm.objs);
            Assert.All(roots.Values, root => Assert.False(root));
        }

        // The effects the views play: one played to auto-destroy lasts duration / speedUp on its
        // clock (SyncTime is the fight's; a stopped clock, -1 outside a fight, ends it at once); a
        // buff's or aura's effect sits on its socket while it lasts, and a buff marked not to
        // display shows none.
        [Fact]
        public void ViewEffectsEndOnTheirClockAndFollowBuffs()
        {
            var clock = Util.TimerManager.Inst();
            try
            {
                clock.timeSync = 1000;
                var hit = FXControl.Create("fx", "hit");
                hit.duration = 1f;
                hit.speedUp = 2f;
                hit.PlayAutoDestroy(new Vector3(1, 0, 2), TimeType.SyncTime);
                var stay = FXControl.Create("fx", "stay", false);
                stay.Play(new Vector3(3, 0, 0));
                Assert.Equal(new Vector3(1, 0, 2), hit.transform.position);
                Assert.True(stay.gameObject.activeSelf);
                clock.timeSync = 1499;
                Frame();
                Assert.True(hit);
                clock.timeSync = 1500;
                Frame();
                Assert.False(hit);
                var late = FXControl.Create("fx", "late");
                late.duration = 60f;
                late.PlayAutoDestroy(stay.transform, TimeType.SyncTime);
                Assert.Same(stay.transform, late.transform.parent);
                clock.timeSync = -1;
                Frame();
                Assert.False(late);
                Assert.True(stay);
                FXControl.Destroy(stay);
                Frame();
                Assert.False(stay);

                var unit = new GameObject("unit");
                var model = new GameObject("model");
                model.transform.parent = unit.transform;
                var head = new GameObject("head");
                head.transform.parent = model.transform;
                var socket = new Socket();
                socket.Init(unit);
                var buffs = new BuffDisplayer();
                var auras = new GloryDisplayer();
                buffs.BindSocket(socket, null);
                auras.BindSocket(socket, null);
                var shown = new effect { id = 1, display = true, fx = "glow", socket = effect._socket.Head };
                buffs.OnAdd(shown);
                buffs.OnAdd(new effect { id = 2, display = false, fx = "glow", socket = effect._socket.Head });
                auras.OnAdd(new glory { id = 3, fx = "ring", socket = effect._socket.Foot });
                Assert.Equal("glow", head.GetComponentsInChildren<FXControl>().Single().name);
                Assert.Equal(2, unit.GetComponentsInChildren<FXControl>().Length);
                buffs.OnRmv(shown);
                auras.OnClear();
                Frame();
                Assert.Empty(unit.GetComponentsInChildren<FXControl>(true));
                UnityEngine.Object.Destroy(unit);
            }
            finally
            {
                clock.timeSync = -1;
            }
        }
    }
}