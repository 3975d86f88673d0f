using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using garderel;
using garderel.vellabex;
using Net;
using Util;
using Xunit;
using Xunit.Abstractions;

namespace Garderel.Tests
{
    public class FightTests
    {
        readonly ITestOutputHelper o;
        public FightTests(ITestOutputHelper o) { this.o = o; Load(); }

        static bool s_loaded;
        static void Load()
        {
            if (s_loaded) return;
            s_loaded = true;
            Boot.Tables();
            if (MapManager.Inst() == null || MapManager.Inst().GetMap("pvp1") == null)
                (MapManager.Inst() ?? new MapManager()).LoadBinaryZipFile(File.ReadAllBytes(Boot.Data(Global.binMap)), new CfgSerializer());
            (AIManager.Inst() ?? new AIManager()).LoadBinaryZipFile(File.ReadAllBytes(Boot.Data(Global.binAI)), new CfgSerializer());
            Global.LoadBinaryZipFile(File.ReadAllBytes(Boot.Data(Global.globalParam)));
            ProtoReg.Setup();
            AIScriptManager.factory = new AIScriptManager.NativeImpl();
        }

        class Player : IPlayer
        {
            public long playerId { get; set; }
            public Camp camp { get; set; }
            public ProtoDetailPlayer pdp { get; set; }
            public GMapPvpLoadNotify.Robot robot { get; set; }
            public bool linkbroken { get; set; }
            public int loadProgress { get; set; }
            public void OnLinkBroken() { }
            public void OnReconnect(int value) { }
            public void SetLoadProgress(int loadProgress) { }
        }

        class Helper : IHelper
        {
            public List<object> routed = new List<object>();
            public List<byte[]> sent = new List<byte[]>();
            public void Kickout(long playerId) { }
            public void Send(long playerId, BlockStream bs) { }
            public void Send(long playerId, byte[] buffer, int offset, int length) { sent.Add(buffer.Skip(offset).Take(length).ToArray()); }
            public void Route2(object proto) { routed.Add(proto); }
            public IProto CreateImpl(long playerId, object proto) { return null; }
        }

        static Player Make(long id, Camp camp)
        {
            var pdp = new ProtoDetailPlayer { player = new ProtoPlayer { Id = id, name = "p" + id } };
            pdp.soldiers.Add(new ProtoSoldier { mId = 1001 });
            return new Player { playerId = id, camp = camp, pdp = pdp };
        }

        [Fact]
        public void Scratch()
        {
            var helper = new Helper();
            var room = IFEBattle.Make(helper, true, 1, 7, 3, new IPlayer[] { Make(11, Camp.Blue), Make(22, Camp.Red) });
            int adds = 0;
            Action<IObject, ClientDisplay> ev = (obj, d) => { if (d == ClientDisplay.Add) adds++; if (d == ClientDisplay.Die || d == ClientDisplay.Rmv) o.WriteLine(room.stepId + " " + d + " " + obj.type + " " + obj.mId); };
            ClientNotify.obj.Add(ev);
            try {
            room.StartFight(1234, 2);
            var p = room.players;
            o.WriteLine("coins " + ((FEPlayerPlace)p[0]).coin + " cards " + string.Join(",", ((FEPlayerPlace)p[0]).cards.Select(c => c.type + ":" + c.value + ":" + c.cost)));
            int n = 0;
            bool placed = false;
            while (room.running && n < 100000)
            {
                room.Run(66); n++;
                if (!placed && room.stepId > 5) {
                    placed = true;
                    room.RaxPlace(11, 0, 101);
                    o.WriteLine("raxes " + room.raxes.Count + " coin " + ((FEPlayerPlace)p[0]).coin);
                    room.RaxPlace(22, 0, 201);
                    room.RaxDestroy(22, 201);
                    o.WriteLine("after destroy raxes " + room.raxes.Count + " coin22 " + ((FEPlayerPlace)p[1]).coin);
                    room.BuyHero(22, 2001);
                    o.WriteLine("hero " + (p[1].hero != null) + " coin22 " + ((FEPlayerPlace)p[1]).coin);
                }
                if (room.stepId % 100 == 0 && room.stepId > 0) {
                    o.WriteLine(room.stepId + " objs " + room.objs.Count + " hp " + p[0].bastion.data.hp.current + "/" + p[1].bastion.data.hp.current);
                }
            }
            o.WriteLine("end " + n + " step " + room.stepId + " result " + room.result + " seed " + room.____RandSeed() + " uid " + room.____GetUniqueId() + " adds " + adds + " routed " + helper.routed.Count + " sent " + helper.sent.Count);
            } finally { ClientNotify.obj.Rmv(ev); }
        }
    }
}
