/*
 * Base for wave runners that own a set of emitters keyed by config id. TryAdd allocates an emitter
 * from the battle, keeping at most one per id, while TryRmv and Clear hand emitters back with
 * Free. OnLockStepUpdate ticks each emitter in list order. Subclasses set room and decide in
 * SweepDone which emitters to start.
 */
using System.Collections.Generic;

namespace garderel {
	public abstract class IAfterSweep {
		protected IFEBattle room;
		private List<FEEmitter> emitters = new List<FEEmitter>();

		public abstract void SweepDone();

		public void TryAdd(int mId, int[] splineIds, int lifeTimeMs) {
			// A duplicate id is ignored, so the existing emitter keeps its clocks.
			if (emitters.Exists(it => it.Id == mId)) { return; }

			var em = room.Alloc<FEEmitter>();
			em.Initialize(room, mId, splineIds, lifeTimeMs);
			emitters.Add(em);
		}

		public void TryRmv(int emitId) {
			int idx = emitters.FindIndex(it => it.Id == emitId);
			if (idx >= 0) {
				var em = emitters[idx];
				emitters.RemoveAt(idx);
				room.Free(em);
			}
		}

		public void Clear() {
			for (int i = emitters.Count - 1; i >= 0; i--) {
				var em = emitters[i];
				room.Free(em);
			}
			emitters.Clear();
		}

		public void Trigger(int emitId, bool openClose) {
			var em = emitters.Find(it => it.Id == emitId);
			if (em != null) {
				em.Trigger(openClose);
			}
		}

		public virtual void OnLockStepUpdate(int deltaMs) {
			for (int i = 0; i < emitters.Count; i++) {
				emitters[i].OnLockStepUpdate(deltaMs);
			}
		}
	}
}
