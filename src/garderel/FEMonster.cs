/*
 * An AI-driven monster that can also act as a player's bastion tower. Initialize clears the tower
 * flag, emitter tag and lists, so a reused instance starts fresh. On death, the killer's drop
 * owner receives the drop. SetAsBastion copies the map's destroy thresholds, and TowerDestroy pays
 * coin as damage crosses each one, then removes that threshold so it pays only once.
 */
using System.Collections.Generic;
using Util;
using garderel.cfg;
using garderel.vellabex;

namespace garderel {
	public class FEMonster : FEDriveAIObj {
		private bool m_isTower;
		public bool isTower { get { return m_isTower; } }

		private int m_maxHp;
		private List<map._destroyTower> m_destroyTowers = new List<map._destroyTower>();

		public List<map._destroyTower> destroyTowers { get { return m_destroyTowers; } }

		internal int _emitterId;

		private List<_item> m_dpNorms = new List<_item>();

		public override Obj3DType type { get { return Obj3DType.Monster; } }

		internal override void Initialize(IFEBattle room, Camp camp, AttrInfo attr, CreateInfo create, int lifeMs) {
			base.Initialize(room, camp, attr, create, lifeMs);
			
			m_isTower = false;
			_emitterId = 0;
			
			m_dpNorms.Clear();
			m_destroyTowers.Clear();
		}

		public override void AddDrop(DropType type, int mId, int count) { }

		public override void RmvDrop(DropType type, int mId, int count) { }

		protected override void ClearMe() {
			room.RmvDriveAI(eId);
		}

		protected override void DieAfter(IAttacker killer) {
			base.DieAfter(killer);
			if (killer != null) {
				var c = killer.GetDropOwner();
				c?.DropToMe(this);
			}
		}

		internal void SetAsBastion() {
			m_isTower = true;
			// Max hp is captured here, so the percent thresholds use the hp at the moment this
			// became a bastion.
			m_maxHp = m_data.hp.max;

			for (int i = 0; i < room.mapCfg.destroy.Length; i++) {
				m_destroyTowers.Add(room.mapCfg.destroy[i]);
			}
		}

		internal void BastionLvUp(int lvUp) {
			// The level only rises, and never while dead.
			if (lvUp <= m_attr.lv || AnyExist(PlayerState.Dead)) { return; }
			m_attr.lv = lvUp;
			m_main.Initialize(m_attr);
			Recaculate();
			ClientNotify.obj.Fire(this, ClientDisplay.Update);
		}

		protected override void TowerDestroy(IAttacker killer, int old, int now) {
			if (killer == null || old <= now) { return; }
			var owner = killer.GetDropOwner();
			if (m_isTower) {
				// Hp before and after is turned into percent destroyed, rounded down. With max
				// 1000 and hp going from 800 to 450, that gives 20 and 55, crossing thresholds 30
				// and 50 but not 20.
				var percent = ((m_maxHp - old) * 100) / m_maxHp;
				var after = ((m_maxHp - now) * 100) / m_maxHp;
				var matched = false;
				// Iterating backward allows entries to be removed during the loop.
				for (int i = m_destroyTowers.Count - 1; i >= 0; i--) {
					var e = m_destroyTowers[i];
					if (percent < e.percent && after >= e.percent) {
						matched = true;
						// Coin goes only to an owner of another camp, but the threshold is used up
						// either way.
						if (owner != null && owner.camp != camp) {
							owner.DropToMe(e.coin, 0);
						}
						m_destroyTowers.RemoveAt(i);
					}
				}
				if (matched) ClientNotify.bastion.Fire(this);
			}
		}
	}
}
