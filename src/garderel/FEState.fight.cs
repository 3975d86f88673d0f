/*
 * Battle states for the lockstep loop. The normal state advances the battle on each update and
 * switches to the finish state once any player's bastion is dead. The finish state stops the fight
 * when entered and then does nothing on update.
 */
using Util;
using garderel.cfg;

namespace garderel {
	public abstract class IFEBattleState<TB, TS> : IFEState {
		public TB room { get; private set; }
		public TS state { get; private set; }

		protected void Attach(TB battle, TS state) {
			room = battle;
			this.state = state;
		}

		public virtual void Enter() { }
		public virtual void Leave() { }

		public abstract int param { get; }

		public abstract void Update(int deltaMs);
	}

	public class FENormalState : IFEBattleState<IFEBattle, FightState> {
		private IAfterSweep m_sweeper;
		public override int param { get { return 0; } }

		/// <summary>
		/// The sweeper is optional; when given, its SweepDone runs as the state is entered.
		/// </summary>
		public void Initialize(IFEBattle battle, IAfterSweep sweeper = null) {
			m_sweeper = sweeper;
			Attach(battle, FightState.Normal);
		}

		public override void Enter() {
			base.Enter();
			if (m_sweeper != null) {
				m_sweeper.SweepDone();
			}
		}

		public override void Update(int deltaMs) {
			room.LogicUpdate(deltaMs);
			// Players are checked in order, and the first dead bastion ends the battle.
			for (int i = 0; i < room.players.Length; i++) {
				var pla = room.players[i];
				if (pla.bastion.AnyExist(PlayerState.Dead)) {
					room.ChangeState<FEFinishState>().Initialize(room);
					break;
				}
			}
		}
	}

	public class FEFinishState : IFEBattleState<IFEBattle, FightState> {
		public override int param { get { return 0; } }

		public void Initialize(IFEBattle battle) {
			Attach(battle, FightState.Finish);
		}

		public override void Enter() {
			base.Enter();
			room.StopFight();
		}

		public override void Update(int deltaMs) {
		}
	}
}
