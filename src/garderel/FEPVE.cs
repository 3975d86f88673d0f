/*
 * Handles event cards a player opens and resolves during a multi-round battle, plus a timed round
 * tip. Card.Open locks the card, stamps an expiry and records the round and the battle's random
 * seed. Close later rebuilds the same option list through QueryEvents from that seed, charges the
 * chosen option's cost and turns the card into its reward. Update removes a card once its expiry
 * passes. TipKnow follows the same Open, Close and Update cycle with its own auto-close timer.
 * Both cast the room to FEBattlePvpMulti.
 */
using garderel.cfg;
using garderel.tab;
using garderel.vellabex;
using garderel.simulate;

using System;
using System.Collections.Generic;

namespace garderel
{
    //玩家事件抽卡
    public class Card : ICK
    {
        private CardType m_type;
        private int m_value;
        private RangeValue m_cost;
        private bool m_locked;
        private int m_disactiveAt;		// 卡牌失效时间
        private garderel.cfg.revent m_eventCfg;
        private int m_round; // 玩家event中不会保存轮次
        private uint m_seed; // 需要用一次抽取 而在结算的时候用另一个
        public int disactiveAt { get { return m_disactiveAt; } }
        public garderel.cfg.revent eventCfg { get { return m_eventCfg; } }

        private int m_sn;
        public int __sn { get { return m_sn; } }

        public CardType type { get { return m_type; } }
        public int value { get { return m_value; } }
        public int cost { get { return m_cost.current; } internal set { m_cost.current = value; } }
        public int costMax { get { return m_cost.max; } }
    	/// <summary>
    	/// Setting locked is ignored while the card is empty (type None).
    	/// </summary>
    	public bool locked { get { return m_locked; } internal set { if(type == CardType.None) return; m_locked = value; } }
    	public Card(int sn) { m_sn = sn; }

        internal void Reset(CardType type, int value, int cost = 0, bool locked = false)
        {
            // Each reset gives a full cost range, with current equal to max. It also clears the
            // expiry so the card cannot time out, and zeroes the round and seed that Open fills
            // in.
            this.m_type = type; this.m_value = value; this.m_cost = new RangeValue(cost, cost); this.m_locked = locked; this.m_disactiveAt = 0;
            if(type == CardType.REvent)
            {
                m_eventCfg = CSingleton<garderel.tab.revent>.Inst().Find(value);
            }
            m_round = 0;
            m_seed = 0;
        }
        internal void Clear()
        {
            this.m_type = CardType.None;
        }

        public void Open(IFEBattle room, FEPlayerPlace me)
        {
            m_locked = true;
            // room.timeMs counts milliseconds, so the card expires 30 s after opening. Close and
            // Update both test against this stamp.
            m_disactiveAt = room.timeMs + 30000;
            m_round = ((FEBattlePvpMulti)room).round;
            // Capturing the seed here lets Close redraw exactly the options the player saw, even
            // though the battle random keeps advancing.
            m_seed = room.rand.persudoSeed;
            ClientNotify.revent.Fire(me, this, ClientDisplay.Add);
        }

        public void Close(IFEBattle room, FEPlayerPlace me, int option)
        {
            if(this.type != CardType.REvent) return;
            // An expired card cannot be resolved; a zero stamp means it has no expiry.
            if((this.disactiveAt > 0) && (room.timeMs >= this.disactiveAt)) return;

            // 无论几个卡选项 选项的意义一样
            if(m_eventCfg.type == 1)
            {
                if(option  > 2)
                {
                    option = 2; // 暂时设计3个选项
                }
            }
            else
            {
                option = 0; // 唯一选项
            }
            if(option < 0)
            {
                return;
            }
            List<garderel.cfg.revent._Its> evts = new List<garderel.cfg.revent._Its>();
            QueryEvents(me, evts);
            garderel.cfg.revent._Its iti = evts[option];
            // coin drops by the cost before any coin reward is added, so DropToMe applies the net
            // change. For example, a cost of 50 with a coin reward of 80 adds 30, and a cost of 50
            // with an item reward subtracts 50.
            int coin = 0, exp = 0;
            // If the player cannot pay, the card stays open and nothing is granted.
            if(me.coin >= iti.buyCost)
            {
                // 清理
                Clear();
                coin -= iti.buyCost;
                ClientNotify.reventDrop.Fire(me, this, iti.dp);
                // An item or talent reward turns this card back into a locked Equipment or Talent
                // card. A currency reward leaves it cleared to None, with id 98 paying coin and 99
                // paying experience.
                switch((DropType)iti.dp.type)
                {
                case DropType.Itm: // 奖励物品
                    this.Reset(CardType.Equipment, iti.dp.id, 0, true);
                    break;
                case DropType.Tal: // 奖励天赋
                    this.Reset(CardType.Talent, iti.dp.id, 0, true);
                    break;
                case DropType.Res: // 奖励货币
                    switch(iti.dp.id)
                    {
                    case 98: coin += iti.dp.count; break;
                    case 99: exp += iti.dp.count; break;
                    }
                    break;
                }
                // 获得货币经验
                me.DropToMe(coin, exp);
                ClientNotify.revent.Fire(me, this, ClientDisplay.Rmv);
            }
        }
        public void Update(IFEBattle room, FEPlayerPlace me)
        {
            if(m_type == CardType.REvent)
            {
                if(m_disactiveAt > 0 && room.timeMs >= m_disactiveAt)
                {
                    Clear();
                    ClientNotify.revent.Fire(me, this, ClientDisplay.Rmv);
                }
            }
        }
        /// <summary>
        /// Reused buffer holding the event entries whose round window contains the recorded round;
        /// each QueryEvents call refills it.
        /// </summary>
        private Util.CVector<garderel.cfg.revent._Its> evTmps = new Util.CVector<garderel.cfg.revent._Its>();
        /// <summary>
        /// Appends to result rather than replacing it, so callers pass an empty list. The options
        /// depend only on the config, the recorded round and the recorded seed.
        /// </summary>
        public void QueryEvents(FEPlayerPlace me, List<garderel.cfg.revent._Its> result)
        {
            evTmps.Clear();
            // 事件做成回放需要选择相同(需要使用battle的seed),先生成候选(条件候选) 在需要的时候在做带权重选择
            for(int j = 0; j < m_eventCfg.its.Count; ++j)
            {
                var evIts = m_eventCfg.its[j];
                // The window is inclusive: with minT 2 and maxT 4, rounds 2, 3 and 4 keep the
                // entry.
                if(m_round < evIts.minT) continue;
                if(m_round > evIts.maxT) continue;
                evTmps.Add(evIts);
            }
            if(me.room.gmapdef.type != Global.Guide)
            {
                // 战斗模式 随机性需要可被回放，前提需要使用被录像的随机种子
                var instRand = new Util.FastRandom(m_seed);
                // A fresh generator from the stored seed returns the same picks on every call for
                // this card. Event type 1 asks DuplicateSelect for three entries by weight; any
                // other type takes one weighted pick.
                if(m_eventCfg.type == 1)
                {
                    instRand.DuplicateSelect(result, 3, evTmps, it => it.weight);
                }
                else
                {
                    int idx = instRand.Select(evTmps, it => it.weight);
                    result.Add(evTmps[idx]);
                }
            }
            else
            {
                // 静态模式 就直接取第一个
                if(m_eventCfg.type == 1)
                {
                    // Guide maps skip randomness and take the first eligible entries in config
                    // order.
                    for(int k = 0; k < 3; ++k)
                    {
                        result.Add(evTmps[k]);
                    }
                }
                else
                {
                    result.Add(evTmps[0]);
                }
            }
        }
    }

    /// <summary>
    /// Shows the current round's know reward when its type is 1, and pays it on Close or
    /// automatically 5 s after Open. __sn is fixed at 100.
    /// </summary>
    public class TipKnow : ICK
    {
        private bool m_valid; private int m_round; private int m_timer;
        public int __sn { get { return 100; } }
        public void Open(IFEBattle room, FEPlayerPlace me)
        {
            m_round = ((FEBattlePvpMulti)room).round;
            var _round = ((FEBattlePvpMulti)room).mapCfg.rounds[m_round];
            if(_round.know.type == 1)
            {
                m_valid = true;
                m_timer = room.timeMs + 5000;
                ClientNotify.revent.Fire(me, this, ClientDisplay.Add);
            }
        }
        public void Close(IFEBattle room, FEPlayerPlace me, int option)
        {
            if(m_valid)
            {
                var _round = ((FEBattlePvpMulti)room).mapCfg.rounds[m_round];
                // Only currency rewards pay out here, id 98 as coin and 99 as experience; the item
                // and talent cases grant nothing.
                switch((DropType)_round.know.type)
                {
                case DropType.Itm: // 奖励物品
                    break;
                case DropType.Tal: // 奖励天赋
                    break;
                case DropType.Res: // 奖励货币
                    switch(_round.know.id)
                    {
                    case 98: me.DropToMe(_round.know.count, 0); break;
                    case 99: me.DropToMe(0, _round.know.count); break;
                    }
                    break;
                }
                ClientNotify.reventDrop.Fire(me, this, _round.know);
                // Clearing m_valid makes later Close or Update calls do nothing, so the reward is
                // paid only once.
                m_valid = false;
                ClientNotify.revent.Fire(me, this, ClientDisplay.Rmv);
            }
        }
        public void Update(IFEBattle room, FEPlayerPlace me)
        {
            if(m_valid && room.timeMs >= m_timer)
            {
                Close(room, me, 0);
            }
        }
    }
}
