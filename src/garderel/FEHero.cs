/*
 * A hero monster that switches between two states: Bk, where the guide keeps it near its spawn
 * point, and Go, where the guide is off. PlayerCastSki queues a skill id, and CheckSki uses that
 * queue on the next skill check to cast the go, back or aoyi skill. Rush and Back2City, called
 * with an effect, change the state. On death, ClearMe starts a reborn timer; OnLockStepUpdate
 * counts it down, then restores stats, position and the Bk state. Levels rise through experience
 * or by buying with the owner's coin.
 */
using System.Collections.Generic;
using garderel.cfg;
using garderel.simulate;

namespace garderel {
	public class FEHero : FEMonster {
		public enum AS {
			Go = 1,
			Bk,
		}

		private RangeValue m_reborn;
		private attrTemplate m_attrCfg;
		public attrTemplate attrCfg { get { return m_attrCfg; } }
		private int m_exp;
		public int exp { get { return m_exp; } }
		public RangeValue reborn { get { return m_reborn; } }

		private FEVector2D m_pos;
		private FEVector2D m_dir;

		private AS m_asstate;
		public AS asstate { get { return m_asstate; } }

		private FESkill m_goSki;
		private FESkill m_bkSki;
		private List<int> m_waitSkis = new List<int>();

		public FESkill goSki { get { return m_goSki; } }
		public FESkill bkSki { get { return m_bkSki; } }

		internal override void Initialize(IFEBattle room, Camp camp, AttrInfo attr, CreateInfo create, int lifeMs) {
			var obj = CSingleton<tab.obj>.Inst().Find(attr.mId);
			m_attrCfg = CSingleton<tab.attrTemplate>.Inst().Find(obj.attrId);
			// A missing skin or level defaults to the template's first skin and first level.
			if (attr.skin <= 0) { attr.skin = obj.skinIds[0]; }
			if (attr.lv <= 0) { attr.lv = m_attrCfg.lvs[0].id; }
			base.Initialize(room, camp, attr, create, lifeMs);

			m_pos = create.pos;
			m_dir = create.dir;
			m_goSki = new FESkill(this, m_attrCfg.gobackSkiIds[0], false);
			m_bkSki = new FESkill(this, m_attrCfg.gobackSkiIds[1], false);
			ChangeState(AS.Bk);
		}

		private void ChangeState(AS state) {
			switch (m_asstate = state) {
				case AS.Bk:
					guide.enable = true;
					guide.returning = false;
					guide.pos = m_pos;
					// The guide distance is set to the square of the configured guide value, so 5
					// becomes 25.
					guide.distance = (FEFixed)(Global.fight.guide * Global.fight.guide);
					break;
				case AS.Go:
					guide.enable = false;
					break;
			}
			ClientNotify.obj.Fire(this, ClientDisplay.Update);
		}

		protected override EntityId CheckSki() {
			// Only the first queued id is used and the whole queue is cleared, so at most one
			// skill is tried per check. An id that matches neither the go/back skills nor an owned
			// aoyi skill is dropped.
			if (m_waitSkis.Count > 0) {
				var wsId = m_waitSkis[0];
				m_waitSkis.Clear();
				if (wsId == m_goSki.skiCfg.id) { return CheckSki(m_goSki); }
				if (wsId == m_bkSki.skiCfg.id) { return CheckSki(m_bkSki); }
				var es = entity.skills.Find(it => it.aoyi && it.skiCfg.id == wsId);
				if (es != null) return CheckSki(es);
			}
			return EntityId.Empty;
		}

		protected override void ClearMe() {
			var c = attrCfg.lvs.Find(it => it.id == m_attr.lv);
			// The timer's max is the current level's rebornTime converted to ms. A positive max
			// marks the hero as waiting to revive.
			m_reborn = new RangeValue(0, c.rebornTime * 1000);
			ClientNotify.obj.Fire(this, ClientDisplay.Rmv);
		}

		public override void OnLockStepUpdate(int deltaMs) {
			base.OnLockStepUpdate(deltaMs);

			if (m_reborn.max > 0) {
				m_reborn.current += deltaMs;
				if (m_reborn.current >= m_reborn.max) {
					// Resetting to default puts max back to 0, which stops the countdown.
					m_reborn = default(RangeValue);
					m_state = (PlayerState)0;
					m_data = Data.Convert(m_main.BaseEntity);
					Recaculate();
					TriggerPassive(skill.Trigger.Reborn);
					m_waitSkis.Clear();
					SetPosition(m_pos);
					SetDirection(m_dir);
					ChangeState(AS.Bk);
					ClientNotify.obj.Fire(this, ClientDisplay.Reborn);
				}
			}
		}

		public void PlayerCastSki(int skiId) {
			m_waitSkis.Clear();

			// A zero or negative id, or either go/back id, acts as a toggle. It queues back when
			// in Go and go when in Bk, whichever id was passed.
			if (skiId <= 0 || skiId == m_bkSki.skiCfg.id || skiId == m_goSki.skiCfg.id) {
				if (m_asstate == AS.Go) { m_waitSkis.Add(m_bkSki.skiCfg.id); }
				if (m_asstate == AS.Bk) { m_waitSkis.Add(m_goSki.skiCfg.id); }
				return;
			}

			// Any other id is queued only if the hero owns an aoyi skill with it; otherwise the
			// queue stays empty from the clear above.
			if (entity.skills.Exists(it => it.aoyi && it.skiCfg.id == skiId)) {
				m_waitSkis.Add(skiId);
			}
		}

		public bool Max() {
			return m_attr.lv >= m_attrCfg.lvs[m_attrCfg.lvs.Count - 1].id;
		}

		public void LvUp() {
			m_attr.lv++;
			// The dead flag is read before the stats are rebuilt. It is restored afterward with hp
			// set to 0, so a dead hero stays dead through a level-up.
			var was = AnyExist(PlayerState.Dead);
			m_main.Initialize(m_attr);
			m_data = Data.Convert(m_main.BaseEntity);
			Recaculate();
			if (was) {
				m_state = PlayerState.Dead;
				m_data.hp.current = 0;
			}
			ClientNotify.obj.Fire(this, ClientDisplay.Update);
		}

		public void BuyLv() {
			if (Max()) { return; }
			var owner = m_root as FEPlayerPlace;
			var lvd = attrCfg.lvs.Find(it => it.id == m_attr.lv);
			// The price scales with the exp still needed. With a requirement of 100, a buy price
			// of 50 and 40 exp held, the cost is (100-40)*50/100 = 30. A level that needs no exp
			// costs the full buy price.
			var bc = lvd.exp > 0 ? (lvd.exp - m_exp) * lvd.buy / lvd.exp : lvd.buy;
			if (owner.coin < bc) { return; }
			owner.Use(bc);
			m_exp = 0;
			LvUp();
		}

		public void GetExp(int exp) {
			if (exp <= 0) { return; }
			m_exp += exp;
			// Loops so one large gain can pass several levels, keeping the remainder. It stops at
			// max level or at a level whose requirement is 0 or not yet met. For example,
			// requirements of 100 then 150 with a gain of 260 leave 160 after the first level and
			// 10 after the second.
			while (true) {
				if (Max()) { break; }
				var d = attrCfg.lvs.Find(it => it.id == m_attr.lv);
				if (d.exp <= 0 || m_exp < d.exp) { break; }
				m_exp -= d.exp;
				LvUp();
			}
		}

		internal override void Rush(effect effect) {
			ChangeState(AS.Go);
		}

		internal override void Back2City(effect effect) {
			SetPosition(m_pos);
			SetDirection(m_dir);
			ChangeState(AS.Bk);
		}
	}
}
