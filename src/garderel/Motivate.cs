/*
 * A bonus wave triggered by missions. When a tracked mission completes, a random roll against the
 * array config's rate decides whether the wave starts; otherwise the mission is reset to be tried
 * again. Once SweepDone opens its emitters, each lasts lifeSec seconds. At that deadline the whole
 * wave is cleared and stops running.
 */
using System.Collections.Generic;
using garderel.cfg;

namespace garderel {
	internal class Motivate : IAfterSweep {
		private array arrayCfg;
		private List<int> missionIds = new List<int>();

		public int lifeEndAtMs { get; private set; }

		public bool running { get; private set; }

		public void Initialize(IFEBattle room, map mapCfg) {
			this.room = room;
			
			missionIds.Clear();
			room.mmgr.onMissionUpdate.Add(OnMissionUpdate);
		}

		public void UnInitialize() {
			room.mmgr.onMissionUpdate.Rmv(OnMissionUpdate);
		}

		private void OnMissionUpdate(Mission mission) {
			if (mission.status == Mission.Status.Done) {
				var idx = missionIds.FindIndex(it => it == mission.uId);
				if (idx >= 0) {
					arrayCfg = (garderel.cfg.array)mission.attachValue;
					// The rate is on a scale of 10000, so with rate 2500 only rolls below 2500
					// start the wave.
					if (room.rand.Next(10000) < arrayCfg.rate.v) {
						room.mmgr.Rmv(mission.uId);
						missionIds.RemoveAt(idx);
						running = true;
					} else {
						room.mmgr.Reset(missionIds[idx]);
					}
				}
			}
		}

		private bool CheckMissionCounter(Mission mission) {
			return !running || 
				   !missionIds.Contains(mission.uId);
		}

		public override void SweepDone() {
			lifeEndAtMs = room.timeMs + arrayCfg.lifeSec * 1000;

			for (int i = 0; i < arrayCfg.emits.Length; i++) {
				var e = arrayCfg.emits[i];
				// Each emitter gets the same life as the wave.
				TryAdd(e.id, new[] { e.splineId }, arrayCfg.lifeSec * 1000);
			}
		}

		public override void OnLockStepUpdate(int deltaMs) {
			if (lifeEndAtMs > 0 && room.timeMs >= lifeEndAtMs) {
				// Setting -1 keeps this check from firing again until SweepDone sets a new
				// deadline.
				lifeEndAtMs = -1;
				running = false;
				Clear();
				return;
			}
			base.OnLockStepUpdate(deltaMs);
		}
	}
}
