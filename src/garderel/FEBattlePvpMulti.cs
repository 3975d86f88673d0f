/*
 * Runs a two-player PvP battle split into timed rounds read from the map config. StartFight resets
 * to round 0 with a timer set to that round's seconds in ms. Each LogicUpdate adds the elapsed
 * time, and when the timer fills it moves to the next round, refills the timer and has every
 * player and every rax spawn that round's wave. After the last round, or when a player dies, the
 * battle switches to the finish state. Entering that state calls StopFight, which picks the winner
 * by comparing bastion hp before the result is reported.
 */
using System;
using garderel.tab;
using garderel.cfg;

using Util;


using garderel.vellabex;

namespace garderel {
	public class FEBattlePvpMulti : IFEBattle {
		public override CombatResult result { get { return m_result; } }
		public int round { get { return m_round; } }
		public RangeValue roundTick { get { return m_roundTick; } }

		public FEBattlePvpMulti(bool isServer) : base(isServer) { }

		public override void OnPlayerDie(IFEPlayer obj) {
			ChangeState<FEFinishState>().Initialize(this);
		}

		public override void Initialize(IHelper helper, int gmapdef, int combatId, int roomId, IFEPlayer[] players) {
			base.Initialize(helper, gmapdef, combatId, roomId, players);
		}

		public override void UnInitialize() {
			base.UnInitialize();
		}

		public override void StartFight(int randSeed, int dayOfWeek) {
			base.StartFight(randSeed, dayOfWeek);
			m_round = 0;
			m_roundTick = new RangeValue(0, mapCfg.rounds[m_round].time * 1000);
		}

		public override void StopFight() {
			FEMonster mon1 = players[0].bastion;
			FEMonster mon2 = players[1].bastion;
			var hpCmp = mon1.data.hp.current.CompareTo(mon2.data.hp.current);
			// The bastion with more current hp wins for its camp. For example, if players[0]'s
			// bastion is Blue with 300 hp against 200, the result is Blue. Equal hp is a draw.
			if (hpCmp == 0) { m_result = CombatResult.Draw; } else if (hpCmp > 0) { m_result = mon1.camp == Camp.Blue ? CombatResult.Blue : CombatResult.Red; } else { m_result = mon1.camp == Camp.Blue ? CombatResult.Red : CombatResult.Blue; }
			base.StopFight();
		}

		protected override void ReportResult() {
			// The reported time is whole seconds, truncated from timeMs.
			helper.Route2(new B2DPvpNotify { roomId = m_roomId, state = B2DPvpNotify.State.Done, result = new B2DPvpNotify.Result { combatId = m_combatId, time = timeMs / 1000, result = (int)result } });
		}

		public override void Surrender(long playerId) {
			FindPlayer(playerId).Surrender();
		}

		private int m_round;
		private CombatResult m_result;
		private RangeValue m_roundTick;

		internal override void LogicUpdate(int deltaMs) {
			base.LogicUpdate(deltaMs);
			m_roundTick.current += deltaMs;
			// Any time past the round's end is dropped, because the next round's timer starts
			// again at 0.
			if (m_roundTick.current >= m_roundTick.max) {
				m_round++;
				// This returns before spawning, so finishing the last round spawns no wave.
				if (m_round >= mapCfg.rounds.Count) {
					ChangeState<FEFinishState>().Initialize(this);
					return;
				}

				m_roundTick = new RangeValue(0, mapCfg.rounds[m_round].time * 1000);
				for (int i = 0; i < players.Length; i++) {
					(players[i] as FEPlayerPlace).WaveJJ(m_round);
				}

				for (int i = 0; i < raxes.Count; i++) {
					raxes[i].WaveJJ(m_round);
				}
			}
		}
	}
}
