/*
 * A player's barracks placed at one of the owner's rax coordinates. Each round it spawns a monster
 * of its own type, level, skin and talent for its camp. The skin and talent come from the owner's
 * soldier settings when it is initialized. Destroying it pays the owner the level's sell value
 * before removing it.
 */
using garderel.cfg;
using garderel.vellabex;

namespace garderel {
	public class FERax : IObject, IRound {
		private Camp m_camp;
		public override Obj3DType type { get { return Obj3DType.Rax; } }
		private FEPlayerPlace m_owner;

		public override int mId { get { return m_attr.mId; } }
		public override Camp camp { get { return m_camp; } }
		public override Camp __camp { get { return m_camp; } }

		private AttrInfo m_attr;
		private attrTemplate m_attrCfg;
		public int coord { get { return m_coord; } }
		public AttrInfo attr { get { return m_attr; } }
		public FEPlayerPlace owner { get { return m_owner; } }

		private int m_coord;
		private FEVector2D m_pos;
		private FEVector2D m_dir;

		public override FEVector2D GetPosition() { return m_pos; }
		public override FEVector2D GetDirection() { return m_dir; }

		internal void Initialize(IFEBattle room, Camp camp, AttrInfo attr, int coord, IAttacker owner) {
			Initialize(room, room.IncThenGetUniqueId(), 0);
			m_camp = camp;
			m_owner = owner as FEPlayerPlace;
			m_attr = attr;
			m_coord = coord;
			// coord must match the id of an entry in the owner's coords.rax.
			var pos = System.Array.Find(m_owner.coords.rax, it => it.id == coord);
			m_pos = pos.pos;
			m_dir = pos.dir;

			var obj = CSingleton<tab.obj>.Inst().Find(m_attr.mId);
			m_attrCfg = CSingleton<tab.attrTemplate>.Inst().Find(obj.attrId);
			var pt = m_owner.pdp.soldiers.Find(it => it.mId == m_attr.mId);
			// Without a matching soldier entry, the first skin and talent 0 are used.
			m_attr.skin = obj.skinIds[pt?.skinIdx ?? 0];
			m_attr.talent = pt?.talentId ?? 0;
			if (m_attr.lv <= 0) { m_attr.lv = m_attrCfg.lvs[0].id; }
		}

		public override void UnInitialize() { }

		public void WaveJJ(int round) {
			// The spawn copies the rax's current level, so a level-up affects only later waves.
			room.AddMonster(camp, new AttrInfo(m_attr.mId) { lv = m_attr.lv, skin = m_attr.skin, talent = m_attr.talent }, new CreateInfo(m_owner, false, m_pos, m_dir, false, 0), 0);
		}

		public bool Max() {
			return m_attr.lv >= m_attrCfg.lvs[m_attrCfg.lvs.Count - 1].id;
		}

		public void LvUp() {
			// Only the level number changes here; the next wave's spawn picks it up.
			m_attr.lv++;
			ClientNotify.obj.Fire(this, ClientDisplay.Update);
		}

		public void Destroy() {
			var lvCfg = m_attrCfg.lvs.Find(it => it.id == m_attr.lv);
			m_owner.DropToMe(lvCfg.sell, 0);
			room.RmvDriveAI(eId);
		}
	}
}
