/*
 * Checks the config layer against tables loaded from data files, so most expected values come from
 * those files. It covers lookups on a loaded table, the CSV loader on rows built in memory for
 * TestTable, a round trip of every table through one binary zip, and code strings. It also covers
 * drops and bad-word masking, word lists, language packs and their local metadata, player-id
 * packing, attribute merging, maps with nav meshes and splines, behaviour trees and global
 * parameters. The tables are shared singletons, and the round-trip test refills every table from
 * its own zip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using garderel;
using garderel.cfg;
using Util;
using Xunit;

namespace Garderel.Tests
{
    public class ConfigTests
    {
        public ConfigTests()
        {
            // Loads every table before each test.
            Boot.Tables();
        }

        // A table loaded from its text file, looked up by key and by predicate; both singleton
        // spellings reach it.
        [Fact]
        public void TextTableLooksUpByKeyAndPredicate()
        {
            var tips = garderel.tab.messageTip.Inst();
            // Both generic singleton accessors must return the same object as the table's own
            // Inst().
            Assert.Same(tips, Singleton<garderel.tab.messageTip>.Inst());
            Assert.Same(tips, CSingleton<garderel.tab.messageTip>.Instance);
            Assert.Equal(5, tips.Find(100002).intV);
            // A missing key gives null, not an exception.
            Assert.Null(tips.Find(42));
            Assert.Equal(100053, tips.Find(it => it.ecode == "NO_SESSION").id);
            Assert.Equal(2, tips.FindAll(it => it.module == "fight").Count);
            Assert.Equal(100001, tips.First().id);
            Assert.Equal(100054, tips.Last().id);
        }

        static List<List<string>> Rows(params string[] lines)
        {
            // Joins the lines with "\n" and hands them as UTF-8 bytes to the same converter used
            // for "txt" files, giving one list of cells per row.
            return config.CSVHelper.linesConverter("txt", System.Text.Encoding.UTF8.GetBytes(string.Join("\n", lines)));
        }

        // Rows the loader refuses, and continuation and blank rows it accepts.
        [Fact]
        public void LoaderRejectsBadRows()
        {
            var table = new TestTable();
            // The first row gives each column's type and the second its name, with cells separated
            // by tabs; an _item[] cell uses "|" between items and "," between id and count, so
            // "7,2|8,3" makes items[1] id 8 and count 3.
            const string meta = "int\tstring\tbool\tfloat\t_item[]", header = "id\tname\tflag\tscale\titems";
            // The blank row is skipped, and row 2 may leave scale and items empty, which gives an
            // empty items array.
            table.UnMarsh(Rows(meta, header, "1\ta\t1\t1.5\t7,2|8,3", "", "2\tb\t0\t\t"), 2);
            Assert.Equal(2, table.count);
            Assert.True(table.Find(1).flag);
            Assert.Equal(1.5f, table.Find(1).scale);
            Assert.Equal(new[] { 8, 3 }, new[] { table.Find(1).items[1].id, table.Find(1).items[1].count });
            Assert.Empty(table.Find(2).items);

            // A row with fewer cells than the meta row throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => table.UnMarsh(Rows(meta, header, "1\ta\t1"), 2));
            Assert.Throws<FormatException>(() => table.UnMarsh(Rows(meta, header, "1\ta\ttrue\t0\t"), 2));
            // Two rows with key 1 throw ArgumentException.
            Assert.Throws<ArgumentException>(() => table.UnMarsh(Rows(meta, header, "1\ta\t1\t0\t", "1\tb\t0\t0\t"), 2));
            // The same valid rows fail with FormatException when the second argument is 1 instead
            // of 2.
            Assert.Throws<FormatException>(() => table.UnMarsh(Rows(meta, header, "1\ta\t1\t0\t"), 1));
        }

        public class TestRow
        {
            /// <summary>
            /// Marks the field that Find looks up by key.
            /// </summary>
            [PrimaryKey]
            public int id;
            public string name;
            public bool flag;
            public float scale;
            public _item[] items;
        }

        /// <summary>
        /// Passes the table's own type, the key type and the row type to the CSV base.
        /// </summary>
        public class TestTable : config.CSVTable<TestTable, int, TestRow> { }

        // Every table to one binary zip and back, equal field for field.
        [Fact]
        public void AllTablesRoundTripThroughBinaryZip()
        {
            var manager = garderel.tab.CSVTableManager.Inst();
            // Reads each table's public RecordList field by reflection and serializes it to JSON,
            // so the tables are compared by content, not by reference.
            Func<string> snapshot = () => string.Join("\n", manager.tables.Select(t =>
                t.GetType().Name + ":" + DeJson.Serializer.Write(t.GetType().GetField("RecordList").GetValue(t))));
            string before = snapshot();
            // Requires at least three filled tables, so an empty set of tables cannot pass the
            // round trip.
            Assert.True(manager.tables.Count(t => t.count > 0) >= 3);

            string path = Path.Combine(Path.GetTempPath(), "garderel-binXls-" + Guid.NewGuid().ToString("N") + ".zip");
            try
            {
                var ser = new CfgSerializer();
                manager.SaveBinaryZipFile(path, ser);
                // Gives every table a new empty list of the same type, so the snapshot matches
                // again only if the load refills each table.
                foreach (var t in manager.tables) t.GetType().GetField("RecordList").SetValue(t, Activator.CreateInstance(t.GetType().GetField("RecordList").FieldType));
                manager.LoadBinaryZipFile(File.ReadAllBytes(path), ser);
                Assert.Equal(before, snapshot());
                // Chinese text must come back unchanged through the binary format.
                Assert.Equal("笨蛋", garderel.tab.illegal.Inst().Find(2).des);
            }
            finally
            {
                File.Delete(path);
            }
        }

        // Message texts by code, with parameters.
        [Fact]
        public void CodeStrFillsParameters()
        {
            // The text for code 100001 is filled with the count and the item name passed after the
            // code.
            Assert.Equal("获得3个金币", CodeStr.StrValue(100001, 3, "金币"));
            // A string is returned as is, placeholders included, when no arguments are given.
            Assert.Equal("{0}/{1}", CodeStr.StrValue("{0}/{1}"));
            // An unknown code gives an empty string, and IntValue gives 0.
            Assert.Equal("", CodeStr.StrValue(4242));
            Assert.Equal(5, CodeStr.IntValue(100002));
            Assert.Equal(0, CodeStr.IntValue(4242));
        }

        // Row helpers: drops from a seed, and bad-word masking.
        [Fact]
        public void DropsAndBadWords()
        {
            var chest = garderel.tab.drop.Inst().Find(1);
            // Generation depends only on the seed: seed 77 gives the same ids each time.
            var first = chest.Generate(77);
            Assert.Equal(1001, first[0].id);
            Assert.Equal(10, first[0].count);
            Assert.Equal(first.Select(it => it.id), chest.Generate(77).Select(it => it.id));
            var picks = Enumerable.Range(0, 200).Select(seed => chest.Generate(seed)).ToList();
            foreach (var drop in picks)
            {
                // Ids are grouped by their thousands: each drop has one or two distinct 2xxx ids
                // and at most one 3xxx id.
                var fixRand = drop.Where(it => it.id / 1000 == 2).Select(it => it.id).ToList();
                Assert.InRange(fixRand.Count, 1, 2);
                Assert.Equal(fixRand.Count, fixRand.Distinct().Count());
                Assert.InRange(drop.Count(it => it.id / 1000 == 3), 0, 1);
            }
            // Over 200 seeds, a drop with two 2xxx ids and one holding 3002 both occur, so the
            // random branches do happen and are not just allowed.
            Assert.Contains(picks, d => d.Count(it => it.id / 1000 == 2) == 2);
            Assert.Contains(picks, d => d.Any(it => it.id == 3002));
            // When a list of items is passed, the result starts with the given item, id 5.
            Assert.Equal(5, chest.Generate(1, new[] { new _item { id = 5, count = 1 } })[0].id);
            Assert.Single(garderel.tab.drop.Inst().Find(2).Generate(3));

            var words = garderel.tab.illegal.Inst();
            Assert.True(words.Invalid("what the damn"));
            Assert.False(words.Invalid("hello"));
            // Each match is replaced by one "*" per character, four for the English word and two
            // for the two-character word, and every occurrence is replaced.
            Assert.Equal("what the **** and ****", words.Replace("what the damn and damn"));
            Assert.Equal("你是**吗", words.Replace("你是笨蛋吗"));
        }

        // Word lists and a language pack's files round-trip; player ids pack and unpack.
        [Fact]
        public void WordListsLanguagePacksAndPlayerIds()
        {
            var classes = new List<WordClass>() {
                new WordClass() { id = 1, name = "Unit 1", words = new List<WordKnow>() { new WordKnow() { english = "apple", chinese = "苹果" }, new WordKnow() { english = "pear", chinese = null } } },
                new WordClass() { id = 2, name = "Unit 2", words = new List<WordKnow>() },
            };
            var ms = new MemoryStream();
            WordClass.SaveClasses(classes, ms);
            // Rewound so LoadClasses reads from the start of what SaveClasses wrote; the same is
            // done for the remote list below.
            ms.Position = 0;
            var back = new List<WordClass>();
            WordClass.LoadClasses(back, ms);
            Assert.Equal(new[] { "Unit 1", "Unit 2" }, back.Select(it => it.name));
            Assert.Equal("苹果", back[0].words[0].chinese);
            // A null Chinese text comes back as null, not as an empty string.
            Assert.Null(back[0].words[1].chinese);
            Assert.False(WordKnow.Valid("ice cream"));

            Language.LSAG pack = Language.Make(Language.LSAG.english, 3, 2, 5);
            // The file name uses only the first three values, with english written as 0; Parse of
            // a full path reads the name back and leaves the fourth value at 0.
            Assert.Equal("0_3_2.zip", pack.FileName());
            Assert.True(Language.LSAG.Parse("/x/" + pack.FileName()) == Language.Make(0, 3, 2, 0));
            // The explicit bool conversion gives false for this pack.
            Assert.False((bool)Language.Make(0, 3, 0, 1));

            var schools = new List<Language.School>() { new Language.School() { school = 3, name = "一中", areas = {
                new Language.Area() { area = 2, name = "城区", file = pack.FileName(), md5 = "ab", size = 9, grades = new[] { new Language.Grade() { grade = 5, name = "五年级", file = "g5", cls = 1 } } } } } };
            ms = new MemoryStream();
            Language.SaveRemote(schools, ms);
            ms.Position = 0;
            var remote = new List<Language.School>();
            Language.LoadRemote(remote, ms);
            Assert.Equal("五年级", remote[0].areas[0].grades[0].name);
            Assert.Equal(9, remote[0].areas[0].size);

            string dir = Path.Combine(Path.GetTempPath(), "garderel-lang-" + Guid.NewGuid().ToString("N"));
            try
            {
                var lang = new Language(dir);
                lang.UpdateLocalMeta(pack.FileName(), "ab", 9);
                // A second update for the same file replaces the entry instead of adding one, so
                // after the reload there is one hash, "cd".
                lang.UpdateLocalMeta(pack.FileName(), "cd", 10);
                lang.SaveLocalMeta();
                File.WriteAllBytes(Path.Combine(dir, pack.FileName()), new byte[9]);
                var again = new Language(dir);
                again.LoadLocalMeta();
                Assert.Single(again.localInfos.hashs);
                Assert.Equal("cd", again.localInfos.hashs[0].md5);
                // LocalExist is true for the pack whose file was written into the folder and false
                // for a pack with no file.
                Assert.True(again.LocalExist(pack));
                Assert.False(again.LocalExist(Language.Make(0, 1, 1, 1)));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }

            long id = Net.NParser.FirstPlayerId(5) + 77;
            // 21474836557 − 77 = 21474836480 = 5 × 2^32, and both parts are read back by the two
            // parse calls.
            Assert.Equal(21474836557L, id);
            Assert.Equal(5, Net.NParser.ParseFromPlayerId(id));
            Assert.Equal(77, Net.NParser.ParseUIdFromPlayerId(id));
        }
        // A unit's base stats for a level from obj and attrTemplate, then effects on top.
        [Fact]
        public void AttrHelperStatsForUnitAndLevel()
        {
            var hero = AttrHelper.GetAttr(2002, 2);
            Assert.Equal(800, hero.hp);
            Assert.Equal(55, hero.attack);
            Assert.Equal(350, hero.cmSpeed);
            Assert.Equal(FEFixed.One, hero.hitRate);
            // The crit value is compared through its raw inner value of 15000.
            Assert.Equal(FEFixed.DIMI.InnerNew(15000), hero.critValue);
            Assert.Equal(200, AttrHelper.GetAttr(1001, 0).hp);

            var effects = new List<EffAttr>();
            // Five calls make three entries: calls with the same effect type and the same second
            // and third arguments merge by adding their values, as the debuff resist shows with
            // 2000 + 500 = 2500.
            AttrHelper.MergeValue(effects, EffectType.HpMax, 0, 1, 1000);
            AttrHelper.MergeValue(effects, EffectType.HpMax, 0, 1, 1500);
            AttrHelper.MergeValue(effects, EffectType.Attack, 0, 0, 5);
            AttrHelper.MergeValue(effects, EffectType.DebuffResist, 3, 1, 2000);
            AttrHelper.MergeValue(effects, EffectType.DebuffResist, 3, 1, 500);
            Assert.Equal(3, effects.Count);
            hero.Add(effects);
            // hp 800 becomes 1000, which matches the merged 2500 read as 25%; attack 55 becomes 60
            // from the entry whose third argument is 0.
            Assert.Equal(1000, hero.hp);
            Assert.Equal(60, hero.attack);
            Assert.Equal(FEFixed.DIMI.InnerNew(2500), hero.debufResists.Single().vp.percent);

            // The three packed codes unpack into attack type Ground, the flags Hero | Building,
            // and range Middle.
            var reduce = AttributeValue.ToFinalReduce(AttributeValue.Code(1, 3, 2), _VP.New(0, 7));
            Assert.Equal(GroundFly.Ground, reduce.attackType);
            Assert.Equal(Prof.Hero | Prof.Building, reduce.prof);
            Assert.Equal(RangeType.Middle, reduce.range);
            Assert.Equal(7, (_VP.New(0, 10) - _VP.New(0, 3)).value);
        }

        // The map, its nav mesh and its splines from binMap.zip, and packed map coordinates.
        [Fact]
        public void MapNavAndSplineFromZip()
        {
            // Loads the maps and AI data, on top of the tables loaded in the constructor.
            Boot.MapsAndAi();
            var maps = MapManager.Inst();
            // Goes from gmapdef 1 to its map row and then to the resource name used by GetMap.
            var map = maps.GetMap(garderel.tab.map.Inst().Find(garderel.tab.gmapdef.Inst().Find(1).mapId).res);
            Assert.Equal((FEFixed)40, map.size.x);
            Assert.Equal(new[] { 11, 12 }, map.trans.Select(t => t.id));
            Assert.Equal((FEFixed)(-14), map.trans[0].pos.x);
            Assert.Equal(new[] { 201, 202 }, map.raxes[1].rax.Select(t => t.id));
            Assert.Equal((FEFixed)(-15), map.raxes[0].gate.enter.pos.x);
            Assert.Null(maps.GetMap("nowhere"));

            var path = new List<FEVector2D>();
            // The path search succeeds and its last point is the goal; a point at x 30 is on no
            // triangle of the nav mesh.
            Assert.True(new Nav.Navigate(maps.GetNav("pvp1")).Find(new FEVector2D(-18, 8), new FEVector2D(18, -8), path));
            Assert.Equal(new FEVector2D(18, -8), path[path.Count - 1]);
            Assert.Null(maps.GetNav("pvp1").FindTriangle(new FEVector2D(30, 0)));

            // An empty name gives the splines named "pvp1".
            var splines = maps.FindSpline("");
            Assert.Equal("pvp1", splines.name);
            // The position three quarters along the first spline has x 7.
            Assert.Equal((FEFixed)7, splines.splines[0].GetPositionOnSpline(FEFixed.One * 3 / 4).x);

            foreach (var p in new[] { new FEVector2D(1, -1) / 2, new FEVector2D(-3, 5), new FEVector2D(-100, -100) })
                Assert.Equal(p, MapManager.Convert(MapManager.Convert(p)));
        }

        // Behaviour trees from binAi.zip, and the fight parameters from globalParam.xml.
        [Fact]
        public void BehaviourTreesAndGlobalParams()
        {
            Boot.MapsAndAi();
            var ai = AIManager.Inst();
            foreach (var o in garderel.tab.obj.Inst().RecordList)
                Assert.Equal("PrioritySelector", ai.Find(o.ai.move).type);
            var soldier = ai.Find("soldier");
            // The third child has no action; its own children hold the conditions checked on the
            // next line.
            Assert.Equal(new[] { "DieAction", "SkillAction", null, "MarchAction" }, soldier.children.Select(n => n.action));
            Assert.Equal(new[] { "IsInRange", null }, soldier.children[2].children.Select(n => n.cond));
            Assert.Throws<KeyNotFoundException>(() => ai.Find("nobody"));

            var zip = new MemoryStream();
            using (var z = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(zip))
            {
                z.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("guard.xml"));
                // Cond with a leading "!" becomes cond without it and condReverse true; Param
                // splits on "," into pairs at "=", so "radius=1|3" stays one value.
                byte[] xml = System.Text.Encoding.UTF8.GetBytes("<Root Type=\"Sequence\" Cond=\"!IsGameOver\" Param=\"radius=1|3,restTime=2\"><a Action=\"IdleAction\"/></Root>");
                z.Write(xml, 0, xml.Length);
            }
            // Loaded with a null second argument; "guard" is then found by its entry name without
            // the .xml.
            ai.LoadBinaryZipFile(zip.ToArray(), null);
            var guard = ai.Find("guard");
            Assert.Equal("IsGameOver", guard.cond);
            Assert.True(guard.condReverse);
            Assert.Equal(new KeyValuePair<string, string>("radius", "1|3"), guard.sparam[0]);

            Global.LoadBinaryZipFile(File.ReadAllBytes(Boot.Data(Global.globalParam)));
            Assert.Equal(66, Global.lockStepInterval);
            Assert.Equal(new[] { 2001, 2002 }, Global.fight.hero);
            Assert.Equal(2, Global.fight.tavern);
            Assert.Equal(5, Global.fight.far.end);
            Assert.Equal(0.5f, Global.fight.raxPlaceRax);
            Assert.Equal(3600, Global.serv.shop.interval);
            // A file without the expected sections throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => Global.LoadBinaryZipFile(System.Text.Encoding.UTF8.GetBytes("<application><serv/></application>")));
        }
    }
}
