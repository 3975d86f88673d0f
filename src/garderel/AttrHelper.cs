/*
 * Builds a unit's combat attributes from its configured level row and sums effect entries onto
 * them. AttrHelper.GetAttr makes the base AttributeValue from the obj and attrTemplate tables.
 * AttrHelper.Add and MergeValue collect effect config into a list of EffAttr. AttributeValue.Add
 * then applies that list: flat values add directly, percentage values scale the base taken at the
 * start of the call, and resist, block and final-reduce effects go to their own lists. TalentSpec
 * and FEExtra are containers that Clear empties for reuse.
 */
using System.Collections.Generic;
using System.Collections;
using Util;
using normerel = garderel.cfg;
using physic;
using Nav;

namespace garderel
{
    /// <summary>
    /// A value type: Add changes the variable it is called on, so calling it on a copy loses the
    /// result, while the four lists are references shared by all copies.
    /// </summary>
    public struct AttributeValue
    {
        public int attack;
        public int hp;
        public int shield;
        public int defense;

		public FEFixed critRate;
        public FEFixed critValue;
        public FEFixed hitRate;
        public FEFixed doggle;
        public FEFixed bloodSuck;
        public FEFixed sputter;
        public FEFixed reflectDamage;

        public int cmSpeed;
		public _VP _attackSpeed;
		public _VP _skillSpeed;

		public FEFixed attackRange;



		public class _Resist
		{
			public int type;
			public _VP vp;
		}
		public List<_Resist> debufResists;

		public class _Blocks
		{
			public FEFixed rate;
			public _VP vp;
		}
		public List<_Blocks> damageBlocks;

        public class _FinalReduce {
			public GroundFly attackType;
			public Prof prof;
            public RangeType range;
			public _VP vp;
        }

		/// <summary>
		/// Unpacks a code made by Code: bits 0-3 give attackType, bits 4-7 give range and bits 8
		/// and up give prof. Example: Code(1, 2, 3) = 1 + 48 + 512 = 561, and 561 splits back into
		/// attackType 1, range 3 and prof 2.
		/// </summary>
		public static _FinalReduce ToFinalReduce(int param, _VP vp)
		{
			int attackType  = (param & 0x0F);
			int profType 	= (param & 0xF0) >> 4;
			long range 		= (param & 0xFFFFFF00) >> 8;
						
			return new _FinalReduce () {
				attackType = (GroundFly)attackType,
				range = (RangeType)profType,
				prof = (Prof)range,
				vp = vp
			};
		}

		/// <summary>
		/// gfly and range must each fit in four bits, or they spill into the next field and
		/// ToFinalReduce reads them back wrong.
		/// </summary>
		public static int Code(int gfly, int prof, int range)
		{
			return gfly + (range << 4) + (prof << 8);
		}

		public List<_FinalReduce> finalReduceAsTarget;
		public List<_FinalReduce> finalReduceAsCaster;

		/// <summary>
		/// 血量溢出。这是基于最大血量的之上的。如果设定了100的血量溢出。那么原来1000的最大血量，变成了1100
		/// </summary>
		public int overflow;

		/// <summary>
		/// The four lists must already exist; GetAttr creates them empty.
		/// </summary>
		public void Add(List<EffAttr> pd)
		{
			// A copy taken before any entry is applied, so every percentage scales the starting
			// value and percentages never compound with each other or with flat entries earlier in
			// pd.
			var basement = this;
			for (int index = 0; index < pd.Count; index++) {
				var eff = pd [index];
				if (eff.type == EffectType.DebuffResist) {
					// One resist per debuff type: a repeated type adds its flat and percent parts
					// to the existing entry.
					var find = debufResists.Find (it => it.type == eff.param);
					if (find == null) {
						find = new _Resist () {
							type = eff.param,
						};
						debufResists.Add (find);
					}
					var atkVP = _VP.New (eff.valueType, eff.value);

					find.vp.value += atkVP.value;
					find.vp.percent += atkVP.percent;
				} 
				else if (eff.type == EffectType.DamageBlock) {
					// Blocks are never merged; each entry adds its own block, with its rate built
					// from param.
					damageBlocks.Add (new _Blocks () {
						rate = FEFixed.DIMI.InnerNew(eff.param),
						vp = _VP.New(eff.valueType, eff.value)
					});
				}
				else if (eff.type == EffectType.FinalReduceAsTarget) {
					finalReduceAsTarget.Add (ToFinalReduce (eff.param, _VP.New (eff.valueType, eff.value)));
				}
				else if (eff.type == EffectType.FinalReduceAsCaster) {
					finalReduceAsCaster.Add (ToFinalReduce (eff.param, _VP.New (eff.valueType, eff.value)));
				}
				else {
					// valueType 0 means a flat amount; any other value means a percentage on the
					// FEFixed.DIMI scale.
					if (eff.valueType == 0) {
						switch (eff.type) {
						case EffectType.HpMax:
							hp += eff.value;
							break;
						case EffectType.Shield:
							shield += eff.value;
							break;
						case EffectType.Attack:
							attack += eff.value;
							break;
						case EffectType.Defense:
							defense += eff.value;
							break;
						case EffectType.CritRate:
							critRate += FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.CritValue:
							critValue += FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.DoggleRate:
							doggle += FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.BloodSuck:
							bloodSuck += FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.Sputter:
							sputter += FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.ReflectDamage:
							reflectDamage += FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.MoveSpeed:
							cmSpeed += eff.value;
							break;
						case EffectType.HitRate:
							hitRate += FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.AttackSpeed:
							// For the two speeds a flat entry goes to the value part and a
							// percentage entry to the percent part of the _VP, so the base is
							// never scaled here.
							_attackSpeed.value += eff.value;
							break;
						case EffectType.SkillSpeed:
							_skillSpeed.value += eff.value;
							break;
						case EffectType.HpOverflow:
							overflow += eff.value;
							break;
						}
					} else {
						switch (eff.type) {
						case EffectType.HpMax:
							// Integer stats scale the base by value / FEFixed.DIMI.C, multiplying
							// first so small percentages are not truncated to zero before the
							// division.
							hp += basement.hp * eff.value / FEFixed.DIMI.C;
							break;
						case EffectType.Shield:
							shield += basement.shield * eff.value / FEFixed.DIMI.C;
							break;
						case EffectType.Attack:
							attack += basement.attack * eff.value / FEFixed.DIMI.C;
							break;
						case EffectType.Defense:
							defense += basement.defense * eff.value / FEFixed.DIMI.C;
							break;
						case EffectType.CritRate:
							// FEFixed stats multiply the base by the percentage converted with
							// InnerNew.
							critRate += (basement.critRate) * FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.CritValue:
							critValue += (basement.critValue) * FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.DoggleRate:
							doggle += (basement.doggle) * FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.BloodSuck:
							bloodSuck += (basement.bloodSuck) * FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.Sputter:
							sputter += (basement.sputter) * FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.ReflectDamage:
							reflectDamage += (basement.reflectDamage) * FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.MoveSpeed:
							cmSpeed += basement.cmSpeed * eff.value / FEFixed.DIMI.C;
							break;
						case EffectType.HitRate:
							hitRate += (basement.hitRate) * FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.AttackSpeed:
							_attackSpeed.percent += FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.SkillSpeed:
							_skillSpeed.percent += FEFixed.DIMI.InnerNew(eff.value) ;
							break;
						case EffectType.HpOverflow:
							overflow += basement.overflow * eff.value / FEFixed.DIMI.C;
							break;
						}
					}
				}
			}
		}
    }

    /// <summary>
    /// Modifiers gathered from talents; Clear zeroes every value and empties every list so one
    /// instance can be reused.
    /// </summary>
    public class TalentSpec {
		public FEFixed cure;
		public FEFixed shieldPenetrate;
		public _VP defensePenetrate;
		public FEFixed summonLifeTime;

		public class SKI {
			public int skiId;
			public _VP damage;
			public _VP cd;
			public _VP distance;
		}
		public class SkiReplace
        {
			public int src;
			public int tgt;
        }


		public List<normerel.attrTemplate._skidef> skidefs = new List<normerel.attrTemplate._skidef>();
		public List<normerel._effValue> weakAttack = new List<normerel._effValue> (); 
		public List<SKI> skis = new List<SKI> ();
		public List<SkiReplace> replaces = new List<SkiReplace>();

		public void Clear()
		{
            cure = FEFixed.Zero;
			shieldPenetrate = FEFixed.Zero;
			defensePenetrate = new _VP();
			summonLifeTime = FEFixed.Zero;
			skidefs.Clear ();
			weakAttack.Clear ();
			skis.Clear ();
			replaces.Clear ();
		}
    }

	public class FEExtra
	{
		public List<EffAttr> attributes = new List<EffAttr>();
		public List<int> skiIds = new List<int>();
		public List<int> talentIds = new List<int>();
		public List<int> gloryIds = new List<int>();

		public void Clear()
		{
			attributes.Clear ();
			skiIds.Clear ();
			talentIds.Clear ();
			gloryIds.Clear ();
		}
	}
    public class AttrHelper
    {
		public static AttributeValue GetAttr(int mId, int lv)
		{
			normerel.obj objData = tab.obj.Inst().Find(mId);
			normerel.attrTemplate attrTemplate = tab.attrTemplate.Inst().Find(objData.attrId);
			// A positive lv selects the level row whose id equals lv; lv 0 or below takes the
			// first row.
			var attrLv = lv > 0? attrTemplate.lvs.Find(it=>it.id == lv) : attrTemplate.lvs[0];
			// One is added to the configured crit value to make it a multiplier; speeds start at
			// zero and the effect lists start empty so AttributeValue.Add can append to them.
			AttributeValue val = new AttributeValue() {
				hp = attrLv.hp,
				shield = attrLv.shield,
				attack = attrLv.attack,
				defense = attrLv.defense,
				critRate = (FEFixed)attrLv.critRate,
				critValue = (FEFixed)attrLv.critValue + FEFixed.One,
				hitRate = (FEFixed)attrLv.hitRate,
				doggle = (FEFixed)attrLv.doggleRate,
				cmSpeed = attrTemplate.cmSpeed,
				_attackSpeed = new _VP() { value = 0 },
				_skillSpeed = new _VP() { value = 0 },

				debufResists = new List<AttributeValue._Resist>(),
				damageBlocks = new List<AttributeValue._Blocks>(),
				finalReduceAsTarget = new List<AttributeValue._FinalReduce>(),
				finalReduceAsCaster = new List<AttributeValue._FinalReduce>(),
			};
			return val;
		}

        /// <summary>
        /// Folds each entry of values into attr through MergeValue, so entries equal in type, param
        /// and valueType end up as one summed entry.
        /// </summary>
        public static void Merge(List<EffAttr> attr, IList<EffAttr> values)
        {
            for (int index = 0; index < values.Count; index++)
            {
                EffAttr eff = values[index];
                MergeValue (attr, eff.type, eff.param, eff.valueType, eff.value);
            }
        }

		public static void Add(List<EffAttr> attr, List<normerel._effValue> features, normerel._effValue eff)
		{
			// The hundreds digit of the effect type picks the route: 1xx effects become entries in
			// attr, 2xx effects are kept whole in features, and any other range is ignored.
			switch((int)eff.type/100){
				case 1: {
						if(eff.type == EffectType.DebuffResist){
							// sparam[0] is the amount and sparam[1] the debuff type, which becomes
							// the entry's param so resists of different types stay apart.
							MergeValue(attr, eff.type, eff.sparam[1], eff.subType, eff.sparam[0]);
						}
						else if(eff.type == EffectType.DamageBlock){
							// Appended rather than merged, so two equal blocks stay separate, as
							// they do in AttributeValue.Add.
							attr.Add(new EffAttr 
								{
									type = eff.type,
									param = eff.sparam[1],
									valueType = eff.subType,
									value = eff.sparam[0],
								});
						}
						else {
							MergeValue(attr, eff.type, 0, eff.subType, eff.sparam[0]);
						}
					}
                    break;
                case 2:
                    features.Add(eff);
                    break;
            }
        }
        /// <summary>
        /// Adds value to the entry matching type, subType and valueType, or appends a new entry
        /// when none matches; the changed copy is written back so the change lands in the list.
        /// </summary>
        public static void MergeValue(List<EffAttr> attr, EffectType type, int subType, int valueType, int value)
        {
            int index = attr.FindIndex(it => it.type == type && it.param == subType && it.valueType == valueType);
            if (index >= 0)
            {
                var data = attr[index];
                data.value += value;
                attr[index] = data;
            }
            else
                attr.Add(new EffAttr { type = type, param = subType, valueType = valueType, value = value });
        }
    }
}
