/*
 * Runs a map's sequence of waves, each a mapWave config listed in levelIds, alongside a Motivate
 * bonus wave. Entering a wave removes the previous wave's emitters and mission, then opens the new
 * wave's normal emitters and registers its clear mission. When that mission reports Done, the next
 * wave is entered, and the last wave stays. Each update drives either the bonus wave while it runs
 * or the normal emitters, never both.
 */
using garderel.cfg;

namespace garderel {
	public class FELevel : IAfterSweep {
		public map mapCfg { get; private set; }
		public int index { get; private set; }
		public int enterAtMs { get; private set; }
		public int emitMaxMs { get; private set; }
		/// <summary>
		/// The bonus wave's remaining time in ms.
		/// </summary>
		public int awardTimeMs { get { return m_arrayEmit.lifeEndAtMs - room.timeMs; } }

		private Motivate m_arrayEmit = new Motivate();

		private int m_missionId;
		private mapWave current;

		public void Initialize(IFEBattle room, cfg.map mapCfg) {
			m_arrayEmit.Initialize(room, mapCfg);
			
			this.room = room;
			this.mapCfg = mapCfg;
			index = 0;
			Enter();
			room.mmgr.onMissionUpdate.Add(OnMissionUpdate);
		}

		public void UnInitialize() {
			room.mmgr.onMissionUpdate.Rmv(OnMissionUpdate);
			Clear();
			m_arrayEmit.UnInitialize();
		}

		private void OnMissionUpdate(Mission mission) {
			if (mission.uId == m_missionId) {
				if (mission.status == Mission.Status.Done) {
					if (index + 1 < mapCfg.levelIds.Length) {
						index++;
						Enter();
					}
				}
			}
		}

		public void Enter() {
			Leave();

			// The previous wave's mission is dropped; -1 marks that none is held.
			if (m_missionId > 0) {
				room.mmgr.Rmv(m_missionId);
				m_missionId = -1;
			}

			var c = CSingleton<tab.mapWave>.Inst().Find(mapCfg.levelIds[index]);
			var clear = c.clear;
			// The new wave counts as clear if it or the wave before it has the clear flag.
			if (index - 1 >= 0) {
				var p = CSingleton<tab.mapWave>.Inst().Find(mapCfg.levelIds[index - 1]);
				clear = clear || p.clear;
			}

			// If the bonus wave is not running and the flag is set, Enter stops here. The new
			// wave's emitters and mission then wait for a later SweepDone call; otherwise they
			// start at once.
			if (!m_arrayEmit.running && clear) {
				return;
			}

			SweepDone();
		}

		public override void SweepDone() {
			enterAtMs = room.timeMs;
			emitMaxMs = 0;
			current = CSingleton<tab.mapWave>.Inst().Find(mapCfg.levelIds[index]);
			for (int i = 0; i < current.norms.Count; i++) {
				TryAdd(current.norms[i]);
			}
			m_missionId = room.mmgr.Add(current.cond, -1, null, new[] { current.cond });
		}

		private void TryAdd(mapWave._emitter me) {
			if (me.id > 0) {
				var c = CSingleton<tab.monsterEmitter>.Inst().Find(me.id);
				// emitMaxMs ends up as the longest emitter duration in the wave.
				if (c.durationMs > emitMaxMs) {
					emitMaxMs = c.durationMs;
				}
				// Normal emitters get a life of 0, so only their own config ends them.
				TryAdd(me.id, me.splineIds, 0);
			}
		}

		public void Leave() {
			if (current != null) {
				for (int i = 0; i < current.norms.Count; i++) {
					var e = current.norms[i];
					TryRmv(e.id);
				}
			}
		}

		public override void OnLockStepUpdate(int deltaMs) {
			if (m_arrayEmit.running) {
				m_arrayEmit.OnLockStepUpdate(deltaMs);
			} else {
				base.OnLockStepUpdate(deltaMs);
			}
		}
	}
}
