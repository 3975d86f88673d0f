/*
 * An AI-driven NPC whose click action is bound after creation. A gate moves the clicking actor
 * into zone 1 near the gate's exit and grants the pass award. A carrier lets the actor board only
 * when it has no rider.
 */
using System;
using garderel.cfg;

using Util;

namespace garderel {
	public class FENpc : FEDriveAIObj {
		private NpcFuncType m_func;
		public NpcFuncType func { get { return m_func; } }

		private object m_param;

		public override Obj3DType type { get { return Obj3DType.Npc; } }

		internal override void Initialize(IFEBattle room, Camp camp, AttrInfo attr, CreateInfo create, int lifeMs) {
			base.Initialize(room, camp, attr, create, lifeMs);

			m_func = NpcFuncType.None;
			m_param = null;
		}

		protected override void ClearMe() {
			room.RmvDriveAI(eId);
		}

		public void BindFunc(NpcFuncType func, object param) {
			m_func = func;
			m_param = param;
		}

		public void ClickNpc(FEDriveAIObj actor) {
			switch (m_func) {
				case NpcFuncType.Gate:
					{
						// For a Gate, m_param is expected to be a MapManager.Gate.
						var cfg = m_param as MapManager.Gate;
						// The offset is a unit-circle direction times a random scale, spreading
						// actors around the exit instead of stacking them on one point.
						var rand = room.rand.onUnitCircle * room.rand.Range01();
						actor.ChangeZone(1);
						actor.SetPosition(cfg.exit.pos + rand);
						actor.SetDirection(cfg.exit.dir);
						actor.PassGateAward();
						ClientNotify.onSkillCast?.PassGate(actor);
					}
					break;

				case NpcFuncType.Carrier:
					{
						if (GetRider() == null) {
							actor._SetCarrier(this);
						}
					}
					break;
			}
		}
	}
}
