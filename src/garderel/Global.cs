/*
 * Holds game-wide settings and declares the config tables. LoadBinaryZipFile parses the global
 * parameter XML and fills the static lockStepInterval, fight and serv, which stay unset until it
 * has run. Fill maps XML attributes onto public fields by reflection, converting each with the
 * config cell parser. The tab namespace declares one CSVTable subclass per config sheet, each
 * binding a key type to a row type from garderel.cfg, and obj adds a lookup by skin id.
 */
using System;
using Util;
using garderel.cfg;
using garderel.tab;
using physic;

namespace garderel {
    public class Global
    {
        /// <summary>
        /// Integer mode ids, kept as plain int constants.
        /// </summary>
        public const int Guide = 0;
        public const int Machine = 1;
        public const int G1V1 = 2;
        public const int G3V3 = 3;
        public const int PVETeam3 = 4;
        public const int PVEChaos = 5;
        public const int PVEReply = 6;

		/// <summary>
		/// A start and end pair read from a single attribute cell.
		/// </summary>
		public class Seat
		{
			public int start;
			public int end;
		}

		/// <summary>
		/// A win and lose pair read from a single attribute cell.
		/// </summary>
		public class RobotDiff
		{
			public int win;
			public int lose;
		}
				
		/// <summary>
		/// Filled by Fill from the application/fight element; a field whose attribute is absent
		/// keeps its default, which is null for arrays and nested classes.
		/// </summary>
		public class Fight 
		{

			public int[] hero;
			public int[] rax;
			public int avatarFramework;
			public int chatFramework;
			public int prepareTime;
			public int guide;
			public int surrender;
			public int tavern;
			public Seat melee;
			public Seat far;
			public RobotDiff robotDiff;
			public float raxPlaceRax;
		}

        /// <summary>
        /// Filled the same way from application/serv; the nested Shop is read from one cell.
        /// </summary>
        public class Serv {
            public class Shop {
                public int count;
                public int interval;
            }

            public Shop shop;
			public int diamondExchange;
		}

        /// <summary>
        /// File names of the data archives and files.
        /// </summary>
        public const string fix = "fix.bin";
		public const string binXls = "binXls.zip";
        public const string binAI = "binAi.zip";
		public const string binMap = "binMap.zip";
		public const string binHotcode = "hotcode.zip";
		public const string video = "video.zip";

		public const string globalParam = "globalParam.xml";

        /// <summary>
        /// Set only by LoadBinaryZipFile and zero until it runs.
        /// </summary>
        public static int lockStepInterval;

		public static Fight fight;
		public static Serv serv;

			

		/// <summary>
		/// Reads lockStepInterval and fight from the application/fight node and serv from
		/// application/serv; a missing node or lockStepInterval throws.
		/// </summary>
		public static void LoadBinaryZipFile(byte[] bytes)
		{
			// bytes must be non-null UTF-8 XML text.
			var xml = System.Text.Encoding.UTF8.GetString(bytes);
			XMLParser parser = new XMLParser();
			XMLNode document = parser.Parse(xml);
			XMLNode node = document.SelectSingleNode("application/fight");
			// int.Parse throws on a missing or non-numeric attribute, so a bad file fails before
			// fight is assigned.
			lockStepInterval = int.Parse(node.GetAttribute("lockStepInterval"));
			fight = (Fight)Fill(typeof(Fight), node);
			// serv is read after fight, so a failure here leaves the new fight in place beside the
			// earlier serv.
			serv = (Serv)Fill(typeof(Serv), document.SelectSingleNode("application/serv"));
		}

		/// <summary>
		/// Each public field takes the attribute of its name, written as a config table cell
		/// ("1|2" for an array, "0,3" for a class); fields without one keep their default.
		/// </summary>
		static object Fill(Type type, XMLNode node)
		{
			var value = Activator.CreateInstance(type);
			// Only public fields are visited; private ones keep their defaults.
			foreach (var field in type.GetFields())
			{
				var cell = node.GetAttribute(field.Name);
				// column is the parser's read position in the one-cell array and restarts at 0 for
				// each field.
				int column = 0;
				if (cell != null)
					field.SetValue(value, config.UserDefineFormatParser.ConvertToType(field.FieldType, new[] { cell }, ref column));
			}
			return value;
		}
	}

    namespace tab
    {
        /// <summary>
        /// Each table maps a key type to a row type; dialog is keyed by string, the others by int.
        /// </summary>
        public class function : config.CSVTable<function, int, garderel.cfg.function> { }
		public class guide : config.CSVTable<guide, int, garderel.cfg.guide> { }
        public class guideCfg : config.CSVTable<guideCfg, int, garderel.cfg.guideCfg> { }
		public class dialog : config.CSVTable<dialog, string, garderel.cfg.dialog> { }
        public class emotion : config.CSVTable<emotion, int, garderel.cfg.emotion> { }


        public class player : config.CSVTable<player, int, garderel.cfg.player> { }
        public class playerExp : config.CSVTable<playerExp, int, garderel.cfg.playerExp> { }



		public class matrix : config.CSVTable<matrix, int, garderel.cfg.matrix> { }

		public class attrTemplate : config.CSVTable<attrTemplate, int, garderel.cfg.attrTemplate> { }


        public class effect : config.CSVTable<effect, int, garderel.cfg.effect> { }
        

		public class skill : config.CSVTable<skill, int, garderel.cfg.skill> { }
		public class skillDisplay : config.CSVTable<skillDisplay, int, garderel.cfg.skillDisplay> { }
        public class talent : config.CSVTable<talent, int, garderel.cfg.talent> { }

        public class glory : config.CSVTable<glory, int, garderel.cfg.glory> { }
        


        public class skiLive : config.CSVTable<skiLive, int, garderel.cfg.skiLive> { }
        public class spellPool : config.CSVTable<spellPool, int, garderel.cfg.spellPool> { }



        public class tokenConvert : config.CSVTable<tokenConvert, int, garderel.cfg.tokenConvert> { }

		public class monsterAi : config.CSVTable<monsterAi, int, garderel.cfg.monsterAi> { }
		/// <summary>
		/// Adds a reverse lookup from skin id to the object that lists it.
		/// </summary>
		public class obj : config.CSVTable<obj, int, garderel.cfg.obj> {
			public garderel.cfg.obj GetSkinOwner(int skinId){
				// Linear scan in record order: the first record whose skinIds contains skinId
				// wins, and null means no record lists it.
				for (int i = 0; i < RecordList.Count; i++) {
					if(Array.IndexOf(RecordList[i].skinIds, skinId) >= 0){
						return RecordList[i];
					}
				}
				return null;
			}
		}
		public class monsterEmitter : config.CSVTable<monsterEmitter, int, garderel.cfg.monsterEmitter> { }
		public class mapWave : config.CSVTable<mapWave, int, garderel.cfg.mapWave> { }

		public class question : config.CSVTable<question, int, garderel.cfg.question> { }


		public class map : config.CSVTable<map, int, garderel.cfg.map> { }
		public class array : config.CSVTable<array, int, garderel.cfg.array> { }
		public class pathPoint : config.CSVTable<pathPoint, int, garderel.cfg.pathPoint> { }
		public class pathLine : config.CSVTable<pathLine, int, garderel.cfg.pathLine> { }

		public class fightEvaluate : config.CSVTable<fightEvaluate, int, garderel.cfg.fightEvaluate> { }
		public class drop : config.CSVTable<drop, int, garderel.cfg.drop> { }

		public class item : config.CSVTable<item, int, garderel.cfg.item> { }


		public class shop : config.CSVTable<shop, int, garderel.cfg.shop> { }


		public class fcondtion : config.CSVTable<fcondtion, int, garderel.cfg.fcondtion> { }
		public class achieve : config.CSVTable<achieve, int, garderel.cfg.achieve> { }
		public class task : config.CSVTable<task, int, garderel.cfg.task> { }
		public class activity : config.CSVTable<activity, int, garderel.cfg.activity> { }


        public class pvpWeek : config.CSVTable<pvpWeek, int, garderel.cfg.pvpWeek> { }
		public class pvpSeason : config.CSVTable<pvpSeason, int, garderel.cfg.pvpSeason> { }
		public class attr : config.CSVTable<attr, int, garderel.cfg.attr> { }



		public class objRes : config.CSVTable<objRes, int, garderel.cfg.objRes> { }
        public class effectResId : config.CSVTable<effectResId, int, garderel.cfg.effectResId> { }

        public class messageTip : config.CSVTable<messageTip, int, garderel.cfg.messageTip> { }
		public class quiz : config.CSVTable<quiz, int, garderel.cfg.quiz> { }
		public class replyRace : config.CSVTable<replyRace, int, garderel.cfg.replyRace> { }

		public class quality : config.CSVTable<quality, int, garderel.cfg.quality> { }



		public class robot : config.CSVTable<robot, int, garderel.cfg.robot> { }
		public class robotAI : config.CSVTable<robotAI, int, garderel.cfg.robotAI> { }
		public class robotDiff : config.CSVTable<robotDiff, int, garderel.cfg.robotDiff> { }
		public class robotChat : config.CSVTable<robotChat, int, garderel.cfg.robotChat> { }


		public class rankAward : config.CSVTable<rankAward, int, garderel.cfg.rankAward> { }


		public class sign : config.CSVTable<sign, int, garderel.cfg.sign> { }
        public class signAuto : config.CSVTable<signAuto, int, garderel.cfg.signAuto> { }



        public class name : config.CSVTable<name, int, garderel.cfg.name> { }
    }

}
