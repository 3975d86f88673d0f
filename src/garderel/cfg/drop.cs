/*
 * Drop tables that turn a seed into a reward list: fixed items come first, then weighted random
 * picks.
 */
using System.Collections.Generic;
using System.Linq;
using Util;
using garderel.tab;
namespace garderel.cfg{
	public class drop {
		[PrimaryKey]
		public int id;
		public string des;
		/// <summary>
		/// A null fixs falls back to the table's fix, while an empty list adds no fixed items;
		/// fixed entries are added in their given order.
		/// </summary>
		public List<_item> Generate(int randSeed,IList<_item> fixs=null) {
			var rst = new List<_item>();
			if(fixs==null) {
				fixs = fix;
			}
			if(fixs!=null) for(var i=0;i<fixs.Count;++i) {
				rst.Add(fixs[i]);
			}
			// One generator seeded from randSeed feeds both pick groups in turn, so the fixRand
			// picks consume draws before the rand picks. Reordering these blocks changes what a
			// given seed yields.
			var rand = new FastRandom((uint)randSeed);
			var randResult = new List<_weigthDrop> ();
			if(fixRandCount.Length!=0) {
				// The count is the id of the entry chosen from fixRandCount by weight, not an
				// index.
				var count = fixRandCount[rand.Select(fixRandCount,
					it=>it.weight)].id;
				if(fixRandDupl) {
					// The Dupl flag chooses picking with or without repetition; both append into
					// the shared randResult.
					rand.DuplicateSelect(randResult,count,fixRand,
						it=>it.weight);
				} else {
					rand.NoDuplicateSelect(randResult,count,fixRand,
						it=>it.weight);
				}
			}
			if(randCount.Length!=0) {
				var count = randCount[rand.Select(randCount,
					it=>it.weight)].id;
				if(randDupl) {
					// this.rand names the field, because the local generator named rand shadows
					// it.
					rand.DuplicateSelect(randResult,count,this.rand,
						it=>it.weight);
				} else {
					rand.NoDuplicateSelect(randResult,count,this.rand,
						it=>it.weight);
				}
			}
			for(var i=0;i<randResult.Count;++i) {
				rst.Add(new _item() {
					id=randResult[i].id,
					count=randResult[i].count
				});
			}
			return rst;
		}

		public _item[] fix;

		public class _weigthDrop {
			public int id;
			public int count;
			public int weight;
		}

		public _weigthDrop[] fixRand;
		public bool fixRandDupl;
		public _weight[] fixRandCount;

		public _weigthDrop[] rand;
		public bool randDupl;
		public _weight[] randCount;
	}
}
