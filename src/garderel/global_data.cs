/*
 * Holds unit combat stats, the buff arithmetic that produces them, and static notification hubs.
 * BuffTempValue.Add sums buff effects into two Temp totals, flat amounts in value and percentages
 * in percent. Recac then combines a base AttributeValue with those totals into a Data, overwriting
 * its plain stats and rebuilding its resist, block and damage-reduction lists from scratch.
 * Data.Convert builds the starting Data from the base values with lists of its own, and GetAttr
 * and SetAttr read and write single stats by EffectType. ClientNotify's fields are static, so
 * every caller shares them.
 */
using System;
using Util;
using System.Collections.Generic;
using garderel.cfg;


namespace garderel{
    public static class ClientNotify {
        public static Util.Param2Actions<IObject, ClientDisplay> obj = new Util.Param2Actions<IObject, ClientDisplay>();
        public static Util.Param1Actions<FEMonster> bastion = new Util.Param1Actions<FEMonster>();
        public static Util.Param2Actions<FEDriveAIObj, FEDriveAIObj> carrier = new Util.Param2Actions<FEDriveAIObj, FEDriveAIObj>();
        public static Util.Param1Actions<int> crystalUpdate = new Util.Param1Actions<int>();
        public static Util.Param3Actions<IFEPlayer, Card, ClientDisplay> card = new Util.Param3Actions<IFEPlayer, Card, ClientDisplay>();
        public static Util.Param2Actions<IFEPlayer, Drop> dropGet = new Util.Param2Actions<IFEPlayer, Drop>();
        public static Util.Param3Actions<IFEPlayer, ICK, ClientDisplay> revent = new Util.Param3Actions<IFEPlayer, ICK, ClientDisplay>();
        public enum Physic {
            Normal = 1,
            Right,
            Wrong,
        }

        public static ISkillCast onSkillCast;
        public static Util.Param3Actions<IFEPlayer, ICK, cfg.revent._drop> reventDrop = new Util.Param3Actions<IFEPlayer, ICK, cfg.revent._drop>();
    }



    public struct BuffTempValue {
        public Temp value;
        public Temp percent;
        /// <summary>
        /// An effect with subType 0 adds to the flat totals; any other subType adds to the
        /// percentages.
        /// </summary>
        public void Add(_effValue av) {
            if (av.subType == 0) {
                Add(av, ref value);
            } else {
                Add(av, ref percent);
            }
        }

        /// <summary>
        /// sparam[0] is the amount for every effect type, and effect types without a case are
        /// ignored. sum is passed by ref so the lists Temp creates lazily are stored in the
        /// caller's field and not in a copy.
        /// </summary>
        private static void Add(_effValue eff, ref Temp sum) {
            var val = eff.sparam[0];
            switch (eff.type) {
            case EffectType.HpMax: sum.hp += val; break;
            case EffectType.Shield: sum.shield += val; break;
            case EffectType.Attack: sum.attack += val; break;
            case EffectType.Defense: sum.defense += val; break;
            case EffectType.CritRate: sum.critRate += val; break;
            case EffectType.CritValue: sum.critValue += val; break;
            case EffectType.DoggleRate: sum.doggle += val; break;
            case EffectType.BloodSuck: sum.bloodSuck += val; break;
            case EffectType.ReflectDamage: sum.reflectDamage += val; break;
            case EffectType.MoveSpeed: sum.cmSpeed += val; break;
            case EffectType.HitRate: sum.hitRate += val; break;
            case EffectType.AttackSpeed: sum.attackSpeed += val; break;
            case EffectType.SkillSpeed: sum.skillSpeed += val; break;
            case EffectType.HpOverflow: sum.overflow += val; break;
            // Entries merge by the resist type in sparam[1]. TypeValue is a class, so raising
            // value on the found entry updates the list in place. Example: two buffs of type 5
            // with amounts 10 and 15 leave one entry of 25.
            case EffectType.DebuffResist:
                var oR = sum.debuffResists.Find(it => it.type == eff.sparam[1]);
                if (oR == null) sum.debuffResists.Add(oR = new TypeValue { type = eff.sparam[1] });
                oR.value += val;
                break;

            // Not merged: each effect appends its own entry, with sparam[1] used both as the type
            // and, through InnerNew, as the rate.
            case EffectType.DamageBlock: // XX%概率反弹XX点伤害
                sum.damageBlocks.Add(new TypeValue { type = eff.sparam[1], rate = FEFixed.DIMI.InnerNew(eff.sparam[1]), value = val });
                break;

            // AttributeValue.Code packs sparam[1] to sparam[3] into one type; RecacFinalReduce
            // later passes that code back to AttributeValue.ToFinalReduce.
            case EffectType.FinalReduceAsTarget: //受到的大于80＆以上伤害减少700点！
                sum.finalReduceAsTarget.Add(new TypeValue { type = AttributeValue.Code(eff.sparam[1], eff.sparam[2], eff.sparam[3]), value = val });
                break;

            case EffectType.FinalReduceAsCaster: // 造成的大于800＆以上伤害减少40点
                sum.finalReduceAsCaster.Add(new TypeValue { type = AttributeValue.Code(eff.sparam[1], eff.sparam[2], eff.sparam[3]), value = val });
                break;
            }
        }

        /// <summary>
        /// rate is set only for damage-block entries.
        /// </summary>
        public class TypeValue {
            public FEFixed rate;
            public int type;
            public int value;
        }
        /// <summary>
        /// Temp is a struct, so each list getter writes the new list into the instance it is read
        /// from. Read through a copy, a getter returns an empty list that the original never keeps.
        /// A default Temp needs no constructor because the lists appear on first use.
        /// </summary>
        public struct Temp {
            public int hp, shield;
            public int attack, defense;
            public FEFixed critRate, critValue;
            public FEFixed doggle;
            public FEFixed bloodSuck, reflectDamage;
            public int cmSpeed;
            public FEFixed hitRate;
            public int attackSpeed, skillSpeed;
            private List<TypeValue> m_debufResists, m_damageBlocks;
            private List<TypeValue> m_finalReduceAsTarget, m_finalReduceAsCaster;
            public int overflow;
            public List<TypeValue> debuffResists { get { return m_debufResists == null ? m_debufResists = new List<TypeValue>() : m_debufResists; } }
            public List<TypeValue> damageBlocks { get { return m_damageBlocks == null ? m_damageBlocks = new List<TypeValue>() : m_damageBlocks; } }
            public List<TypeValue> finalReduceAsTarget { get { return m_finalReduceAsTarget == null ? m_finalReduceAsTarget = new List<TypeValue>() : m_finalReduceAsTarget; } }
            public List<TypeValue> finalReduceAsCaster { get { return m_finalReduceAsCaster == null ? m_finalReduceAsCaster = new List<TypeValue>() : m_finalReduceAsCaster; } }
        }

        public PlayerState state;
        public int rebornValue;
        public Camp chaosCamp;

        /// <summary>
        /// Integer stats get base + flat + base × percent / DIMI.C, with the percent part truncated
        /// by integer division. Fixed-point stats divide the flat and percent parts together by
        /// DIMI.C, so their flat buff amounts are on the same scale as the percentages. The four
        /// lists in now must already exist; Convert creates them.
        /// </summary>
        internal void Recac(AttributeValue av, BuffTempValue tv, ref Data now) {
            var maxHp = av.hp + tv.value.hp + av.hp * tv.percent.hp / FEFixed.DIMI.C;
            // Raising max HP raises current HP by the same amount, but lowering it only caps
            // current HP. Example: max going from 1000 to 1200 takes current 700 to 900. Max going
            // from 1200 back to 1000 leaves 900 as it is, while 1150 would drop to 1000.
            if (maxHp > now.hp.max) {
                now.hp.current += maxHp - now.hp.max;
            }
            now.hp.max = maxHp;
            if (now.hp.current > now.hp.max) now.hp.current = now.hp.max;

            now.attack = av.attack + tv.value.attack + av.attack * tv.percent.attack / FEFixed.DIMI.C;
            now.defense = av.defense + tv.value.defense + av.defense * tv.percent.defense / FEFixed.DIMI.C;
            now.cmSpeed = av.cmSpeed + tv.value.cmSpeed + av.cmSpeed * tv.percent.cmSpeed / FEFixed.DIMI.C;

            now.critRate = av.critRate + (tv.value.critRate + av.critRate * tv.percent.critRate) / FEFixed.DIMI.C;
            now.critValue = av.critValue + (tv.value.critValue + av.critValue * tv.percent.critValue) / FEFixed.DIMI.C;
            now.doggle = av.doggle + (tv.value.doggle + av.doggle * tv.percent.doggle) / FEFixed.DIMI.C;
            now.bloodSuck = av.bloodSuck + (tv.value.bloodSuck + av.bloodSuck * tv.percent.bloodSuck) / FEFixed.DIMI.C;
            now.reflectDamage = av.reflectDamage + (tv.value.reflectDamage + av.reflectDamage * tv.percent.reflectDamage) / FEFixed.DIMI.C;
            now.hitRate = av.hitRate + (tv.value.hitRate + av.hitRate * tv.percent.hitRate) / FEFixed.DIMI.C;
            now.overflow = av.overflow + tv.value.overflow + av.overflow * tv.percent.overflow / FEFixed.DIMI.C;

            // Speeds stay split into value and percent. Flat buffs add to value, and percent buffs
            // are converted with InnerNew and added to the base percent instead of being applied
            // here.
            now.attackSpeed = new _VP {
                value = av._attackSpeed.value + tv.value.attackSpeed,
                percent = av._attackSpeed.percent + FEFixed.DIMI.InnerNew(tv.percent.attackSpeed)
            };
            now.skillSpeed = new _VP {
                value = av._skillSpeed.value + tv.value.skillSpeed,
                percent = av._skillSpeed.percent + FEFixed.DIMI.InnerNew(tv.percent.skillSpeed)
            };

            // Each list helper clears its result first, so repeated Recac calls do not pile up
            // entries.
            RecacResist(now.debufResists, av.debufResists, tv.value.debuffResists, tv.percent.debuffResists);
            RecacDamageBlock(now.damageBlocks, av.damageBlocks, tv.value.damageBlocks, tv.percent.damageBlocks);
            RecacFinalReduce(now.finalReduceAsTarget, av.finalReduceAsTarget, tv.value.finalReduceAsTarget, tv.percent.finalReduceAsTarget);
            RecacFinalReduce(now.finalReduceAsCaster, av.finalReduceAsCaster, tv.value.finalReduceAsCaster, tv.percent.finalReduceAsCaster);
        }

        /// <summary>
        /// Keeps the base entries and then merges buffs into them by type. The base entries are
        /// copied, so buff changes do not modify the base list's objects.
        /// </summary>
        private void RecacResist(List<AttributeValue._Resist> result, List<AttributeValue._Resist> resists, List<TypeValue> value, List<TypeValue> percent) {
            // Example: a base entry of type 3 with value 10 plus a flat buff of type 3 with 5
            // gives one entry with value 15. A buff of type 7 with no base entry adds a new entry
            // that starts from zero.
            result.Clear();
            for (int i = 0; i < resists.Count; i++) {
                result.Add(new AttributeValue._Resist { type = resists[i].type, vp = resists[i].vp });
            }
            for (int i = 0; i < value.Count; i++) {
                var it = result.Find(e => e.type == value[i].type);
                if (it == null) result.Add(it = new AttributeValue._Resist { type = value[i].type });
                it.vp.value += value[i].value;
            }
            for (int i = 0; i < percent.Count; i++) {
                var it = result.Find(e => e.type == percent[i].type);
                if (it == null) result.Add(it = new AttributeValue._Resist { type = percent[i].type });
                it.vp.percent += FEFixed.DIMI.InnerNew(percent[i].value);
            }
        }
        /// <summary>
        /// Blocks are only appended and never merged. Buff entries take the rate field, which Add
        /// in this struct sets from sparam[1].
        /// </summary>
        private void RecacDamageBlock(List<AttributeValue._Blocks> result, List<AttributeValue._Blocks> blocks, List<TypeValue> value, List<TypeValue> percent) {
            result.Clear();
            for (int i = 0; i < blocks.Count; i++) {
                result.Add(blocks[i]);
            }
            // Flat buffs fill vp.value and percent buffs fill vp.percent through InnerNew, each as
            // a separate entry.
            for (int i = 0; i < value.Count; i++) {
                var it = value[i];
                result.Add(new AttributeValue._Blocks { rate = it.rate, vp = new _VP { value = it.value } });
            }
            for (int i = 0; i < percent.Count; i++) {
                var it = percent[i];
                result.Add(new AttributeValue._Blocks { rate = it.rate, vp = new _VP { percent = FEFixed.DIMI.InnerNew(it.value) } });
            }
        }
        /// <summary>
        /// Base entries are appended first, then one entry per buff built from the code that Add
        /// packed. _VP.New gets 0 for flat buffs and 1 for percent buffs, matching the split Add
        /// made by subType.
        /// </summary>
        private void RecacFinalReduce(List<AttributeValue._FinalReduce> result, List<AttributeValue._FinalReduce> blocks, List<TypeValue> value, List<TypeValue> percent) {
            result.Clear();
            for (int i = 0; i < blocks.Count; i++) {
                result.Add(blocks[i]);
            }
            for (int i = 0; i < value.Count; i++) {
                var it = value[i];
                result.Add(AttributeValue.ToFinalReduce(it.type, _VP.New(0, it.value)));
            }
            for (int i = 0; i < percent.Count; i++) {
                var it = percent[i];
                result.Add(AttributeValue.ToFinalReduce(it.type, _VP.New(1, it.value)));
            }
        }
    }




    /// <summary>
    /// The list fields are reference types, so copies of a Data share them, and Recac rebuilding
    /// the lists of one copy shows in all of them.
    /// </summary>
    public struct Data {
        public RangeValue hp;
        public int shield;
        public int attack;
        public int defense;
        public FEFixed critRate;
        public FEFixed critValue;
        public FEFixed doggle;
        public FEFixed bloodSuck;
        public FEFixed reflectDamage;
        public int cmSpeed;
        public FEFixed hitRate;
        public _VP attackSpeed, skillSpeed;
        public FEFixed critRateResist, critValueResist;

        public List<AttributeValue._Resist> debufResists;
        public List<AttributeValue._Blocks> damageBlocks;
        public List<AttributeValue._FinalReduce> finalReduceAsTarget;
        public List<AttributeValue._FinalReduce> finalReduceAsCaster;
        public int overflow;

        /// <summary>
        /// Integer stats are returned through FEFixed's conversion from int; any type without a
        /// case, such as AttackSpeed, returns FEFixed.Zero.
        /// </summary>
        public FEFixed GetAttr(EffectType attr) {
            switch (attr) {
            case EffectType.HpMax:
                return hp.max;

            case EffectType.HpCur:
                return hp.current;

            case EffectType.Shield:
                return shield;

            case EffectType.Attack:
                return attack;

            case EffectType.Defense:
                return defense;

            case EffectType.CritRate:
                return critRate;

            case EffectType.CritValue:
                return critValue;

            case EffectType.DoggleRate:
                return doggle;

            case EffectType.BloodSuck:
                return bloodSuck;

            case EffectType.ReflectDamage:
                return reflectDamage;

            case EffectType.MoveSpeed:
                return cmSpeed;

            case EffectType.HitRate:
                return hitRate;

            default:
                return FEFixed.Zero;
            }
        }

        /// <summary>
        /// Integer stats take value.RoundToInt and fixed-point stats take value unchanged; types
        /// without a case leave the struct as it is.
        /// </summary>
        public void SetAttr(EffectType attrType, FEFixed value) {
            switch (attrType) {
            case EffectType.HpMax:
                hp.current = (int)value;
                if (hp.current < 0)
                    hp.current = 0;

                if (hp.current > hp.max) {
                    hp.current = hp.max;
                }
                break;

            case EffectType.Shield:
                shield = value.RoundToInt();
                break;

            case EffectType.Attack:
                attack = value.RoundToInt();
                break;

            case EffectType.Defense:
                defense = value.RoundToInt();
                break;

            case EffectType.CritRate:
                critRate = value;
                break;

            case EffectType.CritValue:
                critValue = value;
                break;

            case EffectType.DoggleRate:
                doggle = value;
                break;

            case EffectType.BloodSuck:
                bloodSuck = value;
                break;

            case EffectType.ReflectDamage:
                reflectDamage = value;
                break;

            case EffectType.MoveSpeed:
                cmSpeed = value.RoundToInt();
                break;

            case EffectType.HitRate:
                hitRate = value;
                break;
            }
        }

        /// <summary>
        /// Starts with current HP equal to max HP and overflow at 0. Every field of the unassigned
        /// local ret must be set before it is returned, so a field added to Data needs a line here.
        /// The lists are new and their entries newly built, so Recac clearing and refilling them
        /// leaves the lists in av untouched.
        /// </summary>
        static internal Data Convert(AttributeValue av) {
            Data ret;
            ret.hp = new RangeValue(av.hp, av.hp);
            ret.shield = av.shield;
            ret.attack = av.attack;
            ret.defense = av.defense;
            ret.critRate = av.critRate;
            ret.critValue = av.critValue;
            ret.doggle = av.doggle;
            ret.finalReduceAsTarget = av.finalReduceAsTarget;

            ret.bloodSuck = av.bloodSuck;
            ret.reflectDamage = av.reflectDamage;
            ret.cmSpeed = av.cmSpeed;
            ret.hitRate = av.hitRate;
            ret.attackSpeed = av._attackSpeed;
            ret.skillSpeed = av._skillSpeed;
            ret.critRateResist = FEFixed.Zero;
            ret.critValueResist = FEFixed.Zero;

            ret.damageBlocks = new List<AttributeValue._Blocks>();
            ret.debufResists = new List<AttributeValue._Resist>();
            ret.finalReduceAsTarget = new List<AttributeValue._FinalReduce>();
            ret.finalReduceAsCaster = new List<AttributeValue._FinalReduce>();
            ret.overflow = 0;
            for (int i = 0; i < av.debufResists.Count; i++) {
                var it = av.debufResists[i];
                ret.debufResists.Add(new AttributeValue._Resist { type = it.type, vp = it.vp });
            }
            for (int i = 0; i < av.damageBlocks.Count; i++) {
                var it = av.damageBlocks[i];
                ret.damageBlocks.Add(new AttributeValue._Blocks { rate = it.rate, vp = it.vp });
            }
            for (int i = 0; i < av.finalReduceAsTarget.Count; i++) {
                var it = av.finalReduceAsTarget[i];
                ret.finalReduceAsTarget.Add(new AttributeValue._FinalReduce { attackType = it.attackType, range = it.range, prof = it.prof, vp = it.vp });
            }
            for (int i = 0; i < av.finalReduceAsCaster.Count; i++) {
                var it = av.finalReduceAsCaster[i];
                ret.finalReduceAsCaster.Add(new AttributeValue._FinalReduce { attackType = it.attackType, range = it.range, prof = it.prof, vp = it.vp });
            }

            return ret;
        }
    }
}
