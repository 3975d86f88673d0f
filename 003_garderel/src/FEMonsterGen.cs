using garderel.cfg;

namespace garderel {
	internal class FEMonsterGen {
		public static void RVO(IFEBattle room, monsterEmitter emitCfg, int count, int pathId, bool forward) {
			FEFixed req = FEFixed.Zero;
			for (int i = 0; i < count; i++) {
				var m = ActualGen(room, emitCfg, pathId, ref req);
			}
		}

		public static FEMonster ActualGen(IFEBattle room, monsterEmitter emitCfg, int pathId, ref FEFixed dl) {
			var idx = room.rand.Select(emitCfg.pools, it => it.weight);
			var obj = CSingleton<tab.obj>.Inst().Find(emitCfg.pools[idx].id);
			var attr = CSingleton<tab.attrTemplate>.Inst().Find(obj.attrId);
			// Monsters are created with default CreateInfo; the emitter id is tagged afterwards so
			// they can be counted per emitter.
			var m = room.AddMonster(Camp.Monster, new AttrInfo(obj.id), default(CreateInfo), 0);
			m._emitterId = emitCfg.id;
			return m;
		}
	}
}
