/*
 * Describes a replyRace record keyed by id: zone and seat placement, hp, animation time, per-round
 * answer times, a delay after the match, rank-to-score pairs and destroy type counts. Nested
 * classes hold the multi-field columns.
 */
using System.Collections.Generic;
using Util;
using garderel.tab;
namespace garderel.cfg{
	//===Table===
	public class replyRace {
        [PrimaryKey]
        public int id;
        public string name;
        public class _zoneSeat {
            public int zone;
            public int seat;
        }
        public _zoneSeat zs;
        public int hp;
        public int animTime;
        public int[] roundTime;//每轮答题时间秒，如果全部答完，直接进入下一轮。
        public int overTime;//比赛完成后多久跳转
        public class _rankScore
        {
            public int rank;
            public int score;
        }
        [ExcelX2]
        public List<_rankScore> rankScores;

        public class _destroy
        {
            public int type;
            public int count;
        }
        public _destroy[] destroies;

    }
}
