/*
 * Runs one player's side of a round-based placement battle: a six-slot card window, a coin
 * balance, and the bonds earned from units on the field. Initialize builds the pool of units cards
 * can draw from (the player's owned soldiers grouped by quality, or generated profiles for a
 * robot), creates the cards and the bastion, then calls WaveJJ(0) for the first income and card
 * refill. Player actions spend coin and change cards; placing or removing a unit calls
 * RecaculateJiban, which rebuilds bonds and live modifiers and reprices unit cards. Robot players
 * go through the same public handlers via the nested ServerRobot, ticked from OnLockStepUpdate.
 */
using System.Collections.Generic;
using garderel.cfg;
using garderel.vellabex;
using Util;
using garderel.simulate;

namespace garderel
{
    public class FEPlayerPlace : IFEPlayer, IRound
    {
        /// <summary>
        /// Modifiers summed from active live-skill bonds and applied through VPDelta;
        /// RecaculateJiban resets all three before rebuilding them.
        /// </summary>
        public struct LiveData
        {

            public _VP coin;       // 海象币
            public _VP interest;   // 利息
            public Dictionary<int, _VP> costOff; // 费用减免
        }

        /// <summary>
        /// Slot count of the card window; m_cards is sized from it and every index check uses
        /// m_cards.Length.
        /// </summary>
        public const int WINDOW = 6;
        /// <summary>
        /// Unit configs keyed by quality, filled by RaxCollect for human players only; GenCardFix
        /// draws from it.
        /// </summary>
        private Dictionary<int, List<obj>> m_raxObjs = new Dictionary<int, List<obj>>();
        /// <summary>
        /// For robot players, one generated soldier profile per unit id with a random talent;
        /// RaxPlace reads talent and skin from it.
        /// </summary>
        private Dictionary<int, ProtoSoldier> m_robotRaxObjs = new Dictionary<int, ProtoSoldier>();
        private map._bastion m_bastionCfg;
        private Card[] m_cards = new Card[WINDOW];
        private ServerRobot m_robotPlayer;
        public FastRandom rand { get { return room.rand; } }
        public Card[] cards { get { return m_cards; } }
        public int coin { get { return m_coin; } }
        public LiveData liveData;
        public List<skiLive> skiLives = new List<skiLive>();
        public List<jiban> jibans = new List<jiban>();
        public MapManager.Rax coords;
        public TipKnow tips = new TipKnow();
        /// <summary>
        /// Scratch queue of the round's fixed card entries, cleared on every RefreshCards call and
        /// consumed in slot order.
        /// </summary>
        private Queue<map._fix> tmpFixes = new Queue<map._fix>();

        /// <summary>
        /// Scales data by the percent's fixed-point inner value over 65536, then adds the flat
        /// value; e.g. data 100, inner 32768, value 3 gives 50 + 3 = 53.
        /// </summary>
        int VPDelta(int data, _VP vp)
        {
            return (int)(data * vp.percent.Inner() / 65536L) + vp.value;
        }

        public FEPlayerPlace(IPlayer player) : base(player)
        {
            // costOff is created here because NewJiban and RecaculateCost index it directly.
            liveData = new LiveData { coin = new _VP(), interest = new _VP(), costOff = new Dictionary<int, _VP>() };
        }

        /// <summary>
        /// Only unit-type configs are grouped; a null lookup or another type is ignored, so unknown
        /// soldier ids simply drop out of the pool.
        /// </summary>
        private void RaxCollect(obj obj)
        {
            if (obj != null && obj.type == obj._RAX)
            {
                List<obj> objs;
                if (!m_raxObjs.TryGetValue(obj.quality, out objs))
                {
                    m_raxObjs.Add(obj.quality, objs = new List<obj>());
                }
                objs.Add(obj);
            }
        }

        /// <summary>
        /// Order matters: base setup first, then the unit pool, cards and bastion, because
        /// WaveJJ(0) at the end refills cards and levels the bastion.
        /// </summary>
        public void Initialize(IFEBattle room, map._bastion bastionCfg)
        {
            Initialize(room);
            m_bastionCfg = bastionCfg;
            if (robot != null)
            {
                if (robot.diff > 0)// 按难度系数等级
                {
                    AIScriptManager.factory.CreateRobotAI(this, m_robotPlayer = new ServerRobot(), robot.diff);
                }
                else// 按轮次难度系数上限随机难度
                {
                    // Picks the last record in table order whose combo is at or below robot.diff,
                    // then a random difficulty from that record's list.
                    robotDiff diff = CSingleton<tab.robotDiff>.Inst().RecordList.FindLast(it => robot.diff >= it.combo);
                    int index = room.rand.Next(diff.diffs.Length);
                    AIScriptManager.factory.CreateRobotAI(this, m_robotPlayer = new ServerRobot(), diff.diffs[index]);
                }
                //生成机器人英雄列表
                List<obj> objs = CSingleton<tab.obj>.Inst().RecordList;
                // Each unit-type config gets a robot profile whose star is drawn from the AI's
                // range for that unit's quality.
                for (int i = 0; i < objs.Count; i++)
                {
                    obj obj = objs[i];
                    if (obj.type == obj._RAX)
                    {
                        robotAI._quality qua = System.Array.Find(m_robotPlayer.robotAI.qualitys, it => it.quality == obj.quality);
                        int star = room.rand.Range(qua.starBegin, qua.starEnd + 1);
                        m_robotRaxObjs.Add(obj.id, new ProtoSoldier() { mId = obj.id, talentId = FERobotLibrary.RandTalent(star, room.rand), skinIdx = 0 });
                    }
                }
            }
            else
            {
                // Human players: the pool comes from the player's own soldiers, grouped by
                // RaxCollect.
                for (int i = 0; i < pdp.soldiers.Count; i++)
                {
                    RaxCollect(CSingleton<tab.obj>.Inst().Find(pdp.soldiers[i].mId));
                }
            }
            for (int i = 0; i < m_cards.Length; i++)
            {
                m_cards[i] = new Card(i);
            }
            // Blue uses spawn group 0 and any other camp group 1; coords supplies the tower spot
            // and the unit slots used by RaxPlace and FindRaxTran.
            coords = room.smap.raxes[camp == Camp.Blue ? 0 : 1];
            // The bastion starts at round 0's level; WaveJJ raises it per round.
            m_bastion = room.AddBastion(camp, new AttrInfo(m_bastionCfg.tower) { lv = room.mapCfg.rounds[0].bastionLv }, new CreateInfo(this, false, coords.tower.pos, coords.tower.dir, false, 0), 0);
            WaveJJ(0);
        }

        public override void UnInitialize()
        {

        }

        /// <summary>
        /// Robot income is scaled by the AI's per-round factor in ten-thousandths, e.g. 5000 halves
        /// it.
        /// </summary>
        public void WaveJJ(int round)
        {
            int coin = room.mapCfg.rounds[round].coin;
            if (m_robotPlayer != null)
            {
                coin = (int)(coin * m_robotPlayer.robotAI.rounds[round].coin.v / 10000L);
            }
            // Interest uses the balance before this round's income and is cut to the limit; e.g.
            // coin 25, x 10, y 1 gives 25/10*1 = 2.
            int interest = m_coin / room.mapCfg.interest.x * room.mapCfg.interest.y;
            if (interest > room.mapCfg.interest.limit)
            {
                interest = room.mapCfg.interest.limit;
            }
            // Interest and base coin each get their live bonus from VPDelta added on top.
            m_coin += interest + VPDelta(interest, liveData.interest);
            m_coin += coin + VPDelta(coin, liveData.coin);
            RefreshCards(true);
            m_bastion.BastionLvUp(room.mapCfg.rounds[round].bastionLv);
        }
        /// <summary>
        /// Matches units of this player's camp (not only this owner's) at or above cond.lv;
        /// cond.mId of 0 or less accepts any unit id.
        /// </summary>
        private bool JibanSatisfy(jiban jiban, FERax rax)
        {
            return (jiban.cond.mId <= 0 || rax.mId == jiban.cond.mId) && rax.camp == camp && rax.attr.lv >= jiban.cond.lv;
        }
        /// <summary>
        /// Full rebuild over every bond config and every unit in the room. With op '&lt;' a bond
        /// applies while matches stay at or below cond.count, stopping early once exceeded;
        /// otherwise it applies once matches reach cond.count. E.g. cond.count 2 with three
        /// matches: '&lt;' fails, the other op succeeds.
        /// </summary>
        public void RecaculateJiban()
        {
            jibans.Clear();
            skiLives.Clear();
            liveData.coin = new _VP();
            liveData.interest = new _VP();
            liveData.costOff.Clear();
            List<jiban> jibanCfgs = CSingleton<tab.jiban>.Inst().RecordList;
            for (int i = 0; i < jibanCfgs.Count; i++)
            {
                jiban j = jibanCfgs[i];
                FERax r;
                int count = 0;
                if (j.cond.op == '<')
                {
                    bool need = true;
                    for (int k = 0; k < room.raxes.Count; k++)
                    {
                        r = room.raxes[k];
                        if (JibanSatisfy(j, r)) count++;
                        if (count > j.cond.count){need = false;break;}
                    }
                    if (need)
                    {
                        NewJiban(j);
                    }
                }
                else
                {
                    bool need = false;
                    for (int k = 0; k < room.raxes.Count; k++)
                    {
                        r = room.raxes[k];
                        if (JibanSatisfy(j, r)) count++;
                        if (count >= j.cond.count) { need = true; break; }
                    }
                    if (need)
                    {
                        NewJiban(j);
                    }
                }
            }
            // Repricing runs only after all bonds are gathered, since costOff must be complete
            // first.
            for (int i = this.m_cards.Length - 1; i >= 0; i--)
            {
                RecaculateCost(m_cards[i]);//一些卡片的消耗会发生变化
            }
        }
        /// <summary>
        /// Live-skill bonds are folded into liveData and listed in skiLives instead of jibans;
        /// effect types other than the three below are listed but add no modifier.
        /// </summary>
        private void NewJiban(jiban r)
        {
            if (r.skidef.type == SkillType.SkiLive)
            {
                skiLive ski = CSingleton<tab.skiLive>.Inst().Find(r.skidef.mId);
                skiLives.Add(ski);
                _VP vp = _VP.New(ski.eff.subType, ski.eff.sparam[0]);
                switch (ski.eff.type)
                {
                    case LiveEffectType.Coin:
                        liveData.coin += vp;
                        break;
                    case LiveEffectType.Interest:
                        liveData.interest += vp;
                        break;
                    case LiveEffectType.RaxBuy:
                        // For buy discounts sparam[1] is the card value the discount is keyed by.
                        int costR = ski.eff.sparam[1];
                        _VP old;
                        // TryGetValue leaves old at its default when absent; storing old + vp
                        // makes several bonds on the same key stack.
                        liveData.costOff.TryGetValue(costR, out old);
                        liveData.costOff[costR] = old + vp;
                        break;
                }
                return ;
            }
            jibans.Add(r);
        }
        /// <summary>
        /// Only unit cards with positive costMax and a matching discount are repriced, floored at
        /// 0; e.g. costMax 10, inner 32768, value 1 gives 10 - (5 + 1) = 4. Cards without a
        /// matching entry keep the cost they already hold.
        /// </summary>
        private void RecaculateCost(Card card)
        {
            if (card.type == CardType.Rax)
            {
                if (card.costMax>0)
                {
                    _VP vp;
                    if (liveData.costOff.TryGetValue(card.value, out vp))
                    {
                        int cost = card.costMax - VPDelta(card.costMax, vp);
                        if (cost < 0) cost = 0;
                        card.cost = cost;
                    }
                }
            }
        }
        /// <summary>
        /// Refills every empty or unlocked slot from the last index down. With jj (round start)
        /// tips open, the round's fixed entries are queued, and the first refilled slot becomes a
        /// weighted random event card if any are configured. Further slots take fixed entries in
        /// queue order, then weighted random qualities.
        /// </summary>
        void RefreshCards(bool jj)
        {
            // The cast throws if the room is not an FEBattlePvpMulti; the round index selects this
            // round's card config.
            map._round rcfg = room.mapCfg.rounds[((FEBattlePvpMulti)room).round];
            tmpFixes.Clear();
            if (jj)
            {
                tips.Open(room, this);
                for (int i = 0; i < rcfg.fixes.Length; i++)
                {
                    tmpFixes.Enqueue(rcfg.fixes[i]);
                }
            }
            bool once = true;
            for (int i = m_cards.Length - 1; i >= 0; i--)
            {
                Card card = m_cards[i];
                if (card.type == CardType.None || !card.locked)
                {
                    if (jj && rcfg.revent.Length > 0 && once)
                    {
                        once = false;
                        int rand = room.rand.Select(rcfg.revent, it => it.weight);
                        m_cards[i].Reset(CardType.REvent, rcfg.revent[rand].pool);
                    }
                    else if (tmpFixes.Count > 0)
                    {
                        map._fix fix = tmpFixes.Dequeue();
                        switch (fix.ctype)
                        {
                            case CardType.Rax:
                                // Guide maps place the exact configured unit; elsewhere fix.param
                                // is used as a quality for GenCardFix.
                                if (room.gmapdef.type == Global.Guide)
                                {
                                    obj objCfg = CSingleton<tab.obj>.Inst().Find(fix.param);
                                    attrTemplate atCfg = CSingleton<tab.attrTemplate>.Inst().Find(objCfg.attrId);
                                    m_cards[i].Reset(CardType.Rax, objCfg.id, atCfg.lvs[0].buy);
                                }
                                else
                                {
                                    GenCardFix(m_cards[i], fix.param);
                                }
                                break;
                            case CardType.Ski:
                                m_cards[i].Reset(CardType.Ski, fix.param);
                                break;
                            case CardType.REvent:
                                m_cards[i].Reset(CardType.REvent, fix.param);
                                break;
                        }
                    }
                    else
                    {
                        int rand = room.rand.Select(rcfg.rands, it => it.weight);
                        GenCardFix(m_cards[i], rcfg.rands[rand].quality);
                    }
                    RecaculateCost(m_cards[i]);
                }
            }
            // One sync notification after all slots are refilled.
            ClientNotify.card.Fire(this, null, ClientDisplay.Syn);
        }
        /// <summary>
        /// Humans draw uniformly from owned soldiers of the quality; robots ignore quality and draw
        /// weighted from the current round's soldier list. Price is the level-0 buy cost.
        /// </summary>
        void GenCardFix(Card card, int quality)
        {
            if (m_robotPlayer == null)
            {
                List<obj> objs = m_raxObjs[quality];
                obj objCfg = objs[room.rand.Next(objs.Count)];
                attrTemplate atCfg = CSingleton<tab.attrTemplate>.Inst().Find(objCfg.attrId);
                card.Reset(CardType.Rax, objCfg.id, atCfg.lvs[0].buy);
            }
            else
            {
                robotAI._round round = m_robotPlayer.robotAI.rounds[((FEBattlePvpMulti)room).round];
                int randsoldier = room.rand.Select(round.soldiers, it => it.weight);
                obj objCfg = CSingleton<tab.obj>.Inst().Find(round.soldiers[randsoldier].id);
                attrTemplate atCfg = CSingleton<tab.attrTemplate>.Inst().Find(objCfg.attrId);
                card.Reset(CardType.Rax, objCfg.id, atCfg.lvs[0].buy);
            }
        }
        /// <summary>
        /// Silently rejects a bad index, a non-unit card or too little coin.
        /// </summary>
        public override void RaxPlace(int idx, int coord)//上阵
        {
            if (idx < 0 || idx >= m_cards.Length) return;
            Card card = m_cards[idx];
            if (card.type != CardType.Rax) return;
            if (coin < card.cost) return;
            FERax rax = room.raxes.Find(it => it.owner == this && it.coord == coord);
            if (rax != null)
            {
                // An occupied slot is upgraded only when the unit is below max and the card has
                // its id or value 100.
                if (rax.Max() || (rax.attr.mId != card.value && card.value != 100)) return;//action error
                rax.LvUp();
            }
            else
            {
                // Value 100 cannot place a new unit; a new unit needs a slot listed in this
                // player's coords.
                if (card.value != 100)
                {
                    MapManager.Tran tran = System.Array.Find(coords.rax, it => it.id == coord);
                    if (tran == null) return;
                    ProtoSoldier pd = null;
                    if (m_robotPlayer != null)
                    {
                        m_robotRaxObjs.TryGetValue(card.value, out pd);
                    }
                    else
                    {
                        pd = pdp.soldiers.Find(it => it.mId == card.value);
                    }
                    obj objCfg = CSingleton<tab.obj>.Inst().Find(card.value);
                    attrTemplate atCfg = CSingleton<tab.attrTemplate>.Inst().Find(objCfg.attrId);
                    AttrInfo info = new AttrInfo(card.value);

                    // Skin and talent come from the stored profile, else skin index 0 and talent
                    // 0; level falls back to the first level id when AttrInfo leaves it unset.
                    info.skin = objCfg.skinIds[pd != null ? pd.skinIdx : 0];
                    info.talent = pd != null ? pd.talentId : 0;
                    if (info.lv <= 0) info.lv = atCfg.lvs[0].id;
                    room.AddRax(camp, info, coord, this);
                }
                else return;//error
            }
            // Coin is spent and the card removed only after a successful place or upgrade, then
            // bonds are rebuilt because the unit set changed.
            m_coin -= card.cost;
            card.Clear();
            ClientNotify.card.Fire(this, card, ClientDisplay.Rmv);
            RecaculateJiban();
        }
        /// <summary>
        /// Removes this player's unit at coord with no refund and rebuilds bonds.
        /// </summary>
        public override void RaxDestroy(int coord)
        {
            FERax rax = room.raxes.Find(it => it.owner == this && it.coord == coord);
            if (rax != null)
            {
                rax.Destroy();
                RecaculateJiban();
            }
        }
        public override void CardFix(int idx)
        {
            if (idx < 0 || idx >= m_cards.Length) return;
            // Locked cards that are not empty survive RefreshCards.
            m_cards[idx].locked = !m_cards[idx].locked;
            ClientNotify.card.Fire(this, m_cards[idx], ClientDisplay.Update);
        }
        public override void CardRefresh()
        {
            // A paid refresh passes false, so no event card and no fixed entries: unlocked slots
            // get random units.
            if (m_coin >= room.mapCfg.refresh)
            {
                m_coin -= room.mapCfg.refresh;
                RefreshCards(false);
            }
        }
        public override void BuyHero(int mId)
        {
            // One hero per player, and only after heroArriveTime seconds (compared in ms).
            if (m_hero != null || room.timeMs < room.mapCfg.heroArriveTime * 1000) return;
            List<FETavern.Hero> heros = room.tavern.GetHeros(this);
            int index = heros.FindIndex(it => it.mId == mId);
            if (index >= 0 && heros[index].valid)
            {
                Buy(heros[index]);
            }
        }
        public void RandBuyHero()
        {
            if (m_hero != null || room.timeMs < room.mapCfg.heroArriveTime * 1000) return;
            List<FETavern.Hero> heros = room.tavern.GetHeros(this);
            // Buys the last valid hero in the tavern list.
            for (int i = heros.Count - 1; i >= 0; i--)
            {
                if (heros[i].valid)
                {
                    Buy(heros[i]);
                    break;
                }
            }
        }
        private void Buy(FETavern.Hero hero)
        {
            obj objCfg = CSingleton<tab.obj>.Inst().Find(hero.mId);
            attrTemplate atCfg = CSingleton<tab.attrTemplate>.Inst().Find(objCfg.attrId);
            // Coin is checked before deduction; the hero spawns at the map transform whose id
            // equals the bastion config's coord.
            if (m_coin < atCfg.lvs[0].buy) return;
            MapManager.Tran tran = System.Array.Find(room.smap.trans, it => it.id == m_bastionCfg.coord);
            m_coin -= atCfg.lvs[0].buy;
            m_hero = room.AddHero(camp, new AttrInfo(hero.mId) { skin = objCfg.skinIds[hero.skinIdx], talent = 0, lv = 1 }, new CreateInfo(this, false, tran.pos, tran.dir, false, 0), 0);
        }
        public override void BuyHeroLv()
        {
            if (m_hero != null)
            {
                m_hero.BuyLv();
            }
        }
        /// <summary>
        /// Rejected while attacking or for passive skills; a manual-choice skill casts the skill
        /// given by skiOpt instead. The card is consumed with no coin cost.
        /// </summary>
        public override void CastSki(int idx, int coord, int skiOpt)
        {
            if (idx < 0 || idx >= m_cards.Length) return;
            Card card = m_cards[idx];
            if (card.type != CardType.Ski || this.IsAttacking()) return;
            skill ski = CSingleton<tab.skill>.Inst().Find(card.value);
            if (ski.isPassive()) return;
            if (ski.target.spec == skill.SpecifyType.SkillManual)
            {
                ski = CSingleton<tab.skill>.Inst().Find(skiOpt);
                if (ski == null) return;
            }
            card.Clear();
            ClientNotify.card.Fire(this, card, ClientDisplay.Rmv);
            CastToPosition(ski, MapManager.Convert(coord));
        }
        public override void CastHeroSkill(int skiId)
        {
            if (m_hero != null)
            {
                m_hero.PlayerCastSki(skiId);
            }
        }
        public override void OpenEvent(int idx)
        {
            if (idx < 0 || idx >= m_cards.Length) return;
            Card card = m_cards[idx];
            // Only event cards not yet deactivated can open, after paying card.cost.
            if (card.type != CardType.REvent || card.disactiveAt > 0) return;
            if (m_coin >= card.cost)
            {
                m_coin -= card.cost;
                card.Open(room, this);
            }
        }
        public override void CloseEvent(int idx, int option)
        {
            // Slot indices close a card's event first; any other index equal to the tips serial
            // closes the tip.
            if (idx >= 0 && idx < m_cards.Length)
            {
                m_cards[idx].Close(room, this, option);
            }
            else if(idx == tips.__sn)
            {
                tips.Close(room, this, 0);
            }
        }
        public override void Surrender()
        {
            // Allowed only from the configured round; surrender deals 1000000 damage to this
            // player's bastion.
            if (((FEBattlePvpMulti)room).round < Global.fight.surrender) return;
            m_bastion.DeltaHp(-1000000, null, 0, false);
        }
        /// <summary>
        /// Skin index from the player's matching soldier, else 0; -1 for non-unit cards.
        /// </summary>
        public int GetSkin(CardType type, int mId)
        {
            if (type == CardType.Rax)
            {
                obj objCfg = CSingleton<tab.obj>.Inst().Find(mId);
                ProtoSoldier pd = pdp.soldiers.Find(it => it.mId == objCfg.id);
                return  objCfg.skinIds[pd != null ? pd.skinIdx : 0];
            }
            else return -1;
        }
        /// <summary>
        /// Shared empty array, so this player adds no extra skill definitions.
        /// </summary>
        private static readonly attrTemplate._skidef[] m_extra = new attrTemplate._skidef[0];
        public override IList<attrTemplate._skidef> GetExtraSkiDefs()
        {
            return m_extra;
        }

        /// <summary>
        /// Each step runs base, tips, every card, then the robot AI loop, in that fixed order.
        /// </summary>
        public override void OnLockStepUpdate(int deltaMs)
        {
            base.OnLockStepUpdate(deltaMs);
            tips.Update(room, this);
            for (int i=0;i<m_cards.Length;i++)
            {
                m_cards[i].Update(room, this);
            }
            if (m_robotPlayer != null)
            {
                m_robotPlayer.looper.OnLockStepUpdate(deltaMs);
            }
        }
        /// <summary>
        /// Returns the entity nearest the bastion among those whose squared distance exceeds the
        /// squared attack range, or null if none qualifies.
        /// </summary>
        public FEDriveAIObj FindSkiTarget(skill skiCfg)
        {
            FEFixed mincD = FEFixed.DIMI.InnerNew((long)(skiCfg.cmAttackRange * skiCfg.cmAttackRange));
            FEVector2D pos = m_bastion.GetPosition();
            FEDriveAIObj enemy = null;
            FEFixed sqrDistance = FEFixed.MaxValue;
            for (MapVector<EntityId, FEDriveAIObj>.Node curr = room.objs.First; curr != null;)
            {
                FEDriveAIObj entity = curr.Value;
                // The next node is read before the body, so a skipped entity does not break the
                // walk.
                curr = curr.Next;
                // Enemy-camp entities in the Reborn state are skipped; ValidAttack filters the
                // rest.
                if (camp != entity.camp && !entity.AllNotExist(PlayerState.Reborn)) continue;
                if (!IAttacker.ValidAttack(skiCfg, this, entity)) continue;
                FEVector2D deta = entity.GetPosition() - pos;
                FEFixed dist = deta.sqrMagnitude;
                if (dist > mincD && (enemy == null || dist < sqrDistance))
                {
                    enemy = entity;
                    sqrDistance = dist;
                }
            }
            return enemy;
        }
        public MapManager.Tran FindRaxTran(Card card)
        {
            for (int i = 0; i < coords.rax.Length; i++)
            {
                MapManager.Tran tran = coords.rax[i];
                FERax rax = room.raxes.Find(it => it.coord == tran.id);
                // First of this player's slots that is empty or holds a non-max unit the card can
                // upgrade; the unit lookup matches coord only, not owner.
                if (rax == null || (card.value == rax.mId || card.value == 100) && !rax.Max())
                {
                    return tran;
                }
            }
            return null;
        }
        /// <summary>
        /// Filled by the AI factory through Initialze; each command calls the owner's public
        /// handler, so robots pass the same checks as humans.
        /// </summary>
        class ServerRobot : IRobotImpl
        {
            public IAIInterface looper;
            public robotAI robotAI;
            public void Initialze(IAIInterface looper, robotAI robotAI)
            {
                this.looper = looper;
                this.robotAI = robotAI;
            }

            public void RaxPlace(FEPlayerPlace robot, int idx, int coord)
            {
                robot.RaxPlace(idx, coord);
            }

            public void RaxDestroy(FEPlayerPlace robot, int coord)
            {
                robot.RaxDestroy(coord);
            }

            public void CastSki(FEPlayerPlace robot, int idx, int coord, int skiOpt)
            {
                robot.CastSki(idx, coord, skiOpt);
            }

            public void OpenEvent(FEPlayerPlace robot, int idx)
            {
                robot.OpenEvent(idx);
            }

            public void CloseEvent(FEPlayerPlace robot, int idx, int option)
            {
                robot.CloseEvent(idx, option);
            }

            public void CardFix(FEPlayerPlace robot, int idx)
            {
                robot.CardFix(idx);
            }

            public void CardRefresh(FEPlayerPlace robot)
            {
                robot.CardRefresh();
            }

            public void BuyHero(FEPlayerPlace robot, int mId)
            {
                robot.BuyHero(mId);
            }

            public void CastHeroSkill(FEPlayerPlace robot, int skiId)
            {
                robot.CastHeroSkill(skiId);
            }

            public void Talk(FEPlayerPlace robot, int emotionId)
            {
                robot.Talk(emotionId);
            }
        }
    }

    /// <summary>
    /// Snapshots the target's HP; Check reports only a rise since the last check as a hit event,
    /// then moves the baseline, e.g. 50 to 80 reports 30.
    /// </summary>
    public struct HpRecordDisplayer
    {
        FEDriveAIObj target;
        int old;
        public HpRecordDisplayer(FEDriveAIObj target)
        {
            this.target = target;
            this.old = target.data.hp.current;
        }
        public void Check(IAttacker caster)
        {
            int v = target.data.hp.current;
            if (v > old && ClientNotify.onSkillCast != null) ClientNotify.onSkillCast.GetHurt(caster.eId, target.eId, AttackResultType.Normal, v - old);
            old = v;
        }
    }
}
