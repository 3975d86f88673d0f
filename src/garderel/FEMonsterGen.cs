using garderel.cfg;

namespace garderel {
	internal class FEMonsterGen {
		public static void RVO(IFEBattle room, monsterEmitter emitCfg, int count, int pathId, bool forward) {
			FEFixed req = FEFixed.Zero;
			for (int i = 0; i < count; i++) {
				ActualGen(room, emitCfg, pathId, forward, ref req);
			}
		}

		public static FEMonster ActualGen(IFEBattle room, monsterEmitter emitCfg, int pathId, bool forward, ref FEFixed dl) {
			var idx = room.rand.Select(emitCfg.pools, it => it.weight);
			var obj = CSingleton<tab.obj>.Inst().Find(emitCfg.pools[idx].id);
			var attr = CSingleton<tab.attrTemplate>.Inst().Find(obj.attrId);
			// A monster starts at its path's start facing along it, or at its end facing back; the
			// emitter id is tagged afterwards so they can be counted per emitter.
			var pd = room.GetPathDef(pathId);
			var last = pd.points.Count - 1;
			var create = forward ? new CreateInfo(null, false, pd.points[0], pd.directions[1], false, 0)
				: new CreateInfo(null, false, pd.points[last], -pd.directions[last], false, 0);
			var m = room.AddMonster(Camp.Monster, new AttrInfo(obj.id), create, 0);
			m._emitterId = emitCfg.id;
			return m;
		}
	}
}
