/*
 * Spawns monsters onto one or more spline paths on a lockstep schedule read from a monsterEmitter
 * config row. Initialize registers each path with the battle and resets the clocks.
 * OnLockStepUpdate then waits for the appear time and steps through the config's seqs, firing each
 * after its tickMs, until the duration ends and it either loops or stops. Each firing walks the
 * paths round-robin and creates one monster per pick through FEMonsterGen, but only while the
 * emitter's live monsters are under the config limit.
 */
using garderel.cfg;
using garderel.vellabex;

using Util;

namespace garderel {
	public class FEEmitter : AutoRelease {
		private IFEBattle room;
		private int m_id;
		public int Id { get { return m_id; } }

		private int[] m_splineIds;
		public int[] splineIds { get { return m_splineIds; } }

		private bool m_rand;

		private int lifeTimeMs;
		private int timeMs;
		private int runMs;
		private int waitMs;

		private int seqIndex;
		private int pathIndex;
		private bool open;
		private bool forward;

		public void Initialize(IFEBattle room, int mId, int splineId, int lifeTimeMs) {
			Initialize(room, mId, new int[] { splineId }, lifeTimeMs);
		}

		public void Initialize(IFEBattle room, int mId, int[] splineIds, int lifeTimeMs) {
			this.room = room;
			m_id = mId;
			m_splineIds = splineIds;
			this.lifeTimeMs = lifeTimeMs;
			timeMs = 0;
			runMs = 0;
			waitMs = 0;
			seqIndex = 0;
			pathIndex = 0;
			open = true;
			forward = true;
			m_rand = false;

			for (int i = 0; i < m_splineIds.Length; i++) {
				room.NewPathDef(m_splineIds[i]);
			}
		}

		public override void UnInitialize() { }

		/// <summary>
		/// timeMs counts from the emitter's start, runMs from its appearance or its last loop, and
		/// waitMs from the previous seq.
		/// </summary>
		public void OnLockStepUpdate(int deltaMs) {
			if (!open) { return; }
			timeMs += deltaMs;
			// A life of 0 is no limit; the bonus wave's emitters close when theirs runs out.
			if (lifeTimeMs > 0 && timeMs >= lifeTimeMs) {
				open = false;
				return;
			}

			var emitCfg = CSingleton<tab.monsterEmitter>.Inst().Find(m_id);
			if (timeMs < emitCfg.appearTimeSec * 1000) { return; }
			runMs += deltaMs;
			waitMs += deltaMs;
			// Past a positive duration, a non-looping emitter stops emitting. A looping one wraps
			// runMs, carries the overshoot into waitMs and restarts at the first seq. For example,
			// a duration of 5000 with runMs 5200 gives runMs 200 and waitMs 200.
			if (emitCfg.durationMs > 0 && runMs > emitCfg.durationMs) {
				if (!emitCfg.loop) { return; }
				runMs -= emitCfg.durationMs;
				waitMs = runMs;
				seqIndex = 0;
			}

			var seq = emitCfg.seqs[seqIndex];
			// At most one seq fires per update, even if waitMs covers several tickMs; the rest
			// carries to later updates.
			if (waitMs >= seq.tickMs) {
				waitMs -= seq.tickMs;
				seqIndex = (seqIndex + 1) % emitCfg.seqs.Length;
				Emit(seq, emitCfg);
			}
		}

		/// <summary>
		/// Counts live monsters tagged with this emitter id by scanning all of the room's objects.
		/// </summary>
		private int GetMonsterCountFromEmitter(int emitId) {
			int count = 0;
			room.objs.ForEach(it => {
				var m = it.Value as FEMonster;
				if (m != null && m._emitterId == emitId) { count++; }
			});
			return count;
		}

		/// <summary>
		/// While closed, OnLockStepUpdate returns before advancing any clock, so no time builds up.
		/// </summary>
		public void Trigger(bool openClose) { open = openClose; }

		private void Emit(monsterEmitter._seq seq, monsterEmitter emitCfg) {
			if (m_rand) {
				var sequence = room.rand.Between(0, m_splineIds.Length, seq.count, false);
				for (int i = 0; i < seq.count; i++) {
					Emit(m_splineIds[sequence[i]], seq, emitCfg);
				}
			} else {
				for (int i = 0; i < seq.count; i++) {
					// pathIndex persists across firings. With three paths and count 2, the first
					// firing uses paths 0 and 1 and the next uses 2 and 0.
					Emit(m_splineIds[pathIndex++ % m_splineIds.Length], seq, emitCfg);
				}
			}
		}

		private void Emit(int pathId, monsterEmitter._seq seq, monsterEmitter emitCfg) {
			// One monster for each path picked, while the emitter's live monsters are under its
			// limit.
			if (GetMonsterCountFromEmitter(emitCfg.id) < emitCfg.limit.max) {
				FEMonsterGen.RVO(room, emitCfg, 1, pathId, forward);
			}
		}
	}
}
