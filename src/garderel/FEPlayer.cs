/*
 * Represents a battle player as an attacker with no body: position and direction are zero.
 * Identity, camp and connection state come from an IPlayerImpl, while this class keeps the coin
 * count and feeds experience to the hero. Subclasses implement the player actions. ToEveryTarget
 * applies a skill to a list of targets, and MakeRobot builds profile data for a robot player.
 */
using System.Collections.Generic;

using garderel.cfg;
using garderel.tab;
using garderel.vellabex;
using garderel.simulate;

namespace garderel
{
    /// <summary>
    /// Payload of the dropGet notification, naming the entity that dropped the reward.
    /// </summary>
    public class Drop
    {
        public EntityId from;
        public int coin;
        public int exp;
    }

    public abstract class IFEPlayer : IAttacker, IPlayer
    {
        public long playerId { get { return m_playerImpl.playerId; } }
        public ProtoDetailPlayer pdp { get { return m_playerImpl.pdp; } }
        public GMapPvpLoadNotify.Robot robot { get { return m_playerImpl.robot; } }
        public override Camp camp { get { return m_playerImpl.camp; } }
        public bool linkbroken { get { return m_playerImpl.linkbroken; } }
        public int loadProgress { get { return m_playerImpl.loadProgress; } }

        protected int m_coin;
        protected FEHero m_hero;
        public FEMonster bastion { get { return m_bastion; } }
        protected FEMonster m_bastion;

        protected IPlayerImpl<IFEBattle> m_playerImpl;
        public FEHero hero { get { return m_hero; } }
         

        // 解析协议的缓存
        internal List<object> protos = new List<object>();
        // 操作
        public abstract void RaxPlace(int idx, int coord);
        public abstract void RaxDestroy(int coord);
        public abstract void CardFix(int idx);
        public abstract void CardRefresh();
        public abstract void BuyHero(int mId);
        public abstract void BuyHeroLv();
        public abstract void CastSki(int skiId, int coord, int skiOpt);
        public abstract void CastHeroSkill(int skiId);
        public abstract void OpenEvent(int idx);
        public abstract void CloseEvent(int idx, int opt);
        public abstract void Surrender();
        public override Obj3DType type { get { return Obj3DType.Player; } }
        public override int mId { get { return 0; } }
        public override Camp __camp { get { return this.camp; } }
        public override FEVector2D GetPosition() { return FEVector2D.zero; }
        public override FEVector2D GetDirection() { return FEVector2D.zero; }
        public override IFEPlayer GetDropOwner() { return this; }
        public override bool IsPhysic(cfg.skill skiCfg) { return false; }
        public override int atk { get { return 0; } }

        public IFEPlayer(IPlayer player)
        {
            m_playerImpl = new IPlayerImpl<IFEBattle>(this, player);
        }

        /// <summary>
        /// The base attacker is set up first with the player id, then the implementation receives
        /// the room.
        /// </summary>
        public void Initialize(IFEBattle room)
        {
            base.Initialize(room, this.playerId, -1);
            m_playerImpl.Initialize(room);
        }
        /// <summary>
        /// Coin may be negative, as when an event card deducts its cost. Experience is lost when
        /// there is no hero.
        /// </summary>
        public void DropToMe(int coin, int exp)
        {
            m_coin += coin;
            if(m_hero != null) m_hero.GetExp(exp);
        }
        public void DropToMe(FEDriveAIObj giver)
        {
            // The giver's reward comes from the level entry in its attribute template that matches
            // its current level.
            var lvCfg = giver.main.attr.lvs.Find(it => it.id == giver.main.info.lv);
            m_coin += lvCfg.drop.coin;
            ClientNotify.dropGet.Fire(this, new Drop { from = giver.eId, coin = lvCfg.drop.coin, exp = lvCfg.drop.exp });
            if(m_hero != null) m_hero.GetExp(lvCfg.drop.exp);
        }
        public void Use(int coin)
        {
            m_coin -= coin;
        }

        int m_timeMs;
        public void Talk(int emotionId)
        {
            // Emotes are throttled to one per more than 1000 ms of battle time. Because m_timeMs
            // starts at 0, the first emote goes through only after the first second.
            if(this.room.timeMs - m_timeMs > 1000)
            {
                m_timeMs = this.room.timeMs;
                this.room.TensorFlow(this.playerId, emotionId, this.robot != null);
            }
        }
        public void OnLinkBroken()
        {
            m_playerImpl.OnLinkBroken();
        }
        public void OnReconnect(int value)
        {
            m_playerImpl.OnReconnect(value);
        }
        public void SetLoadProgress(int now)
        {
            m_playerImpl.SetLoadProgress(now);
        }

        public void CollectStep(object proto)
        {
            // Only the latest proto is kept.
            protos.Clear(); protos.Add(proto);
        }
        // 机器人人物数据
        public static ProtoDetailPlayer MakeRobot(GMapPvpLoadNotify.Robot robot)
        {
            var cfg = CSingleton<tab.robot>.Inst().Find(robot.mId);
            // The robot's pvp value is (pvpLv - 1) * 4, so pvpLv 3 gives 8. Its single soldier is
            // the first hero in the robot config.
            var pdp = new ProtoDetailPlayer
            {
                player = new ProtoPlayer
                {
                    Id = robot.uId,
                    name = cfg.name,
                    lv = cfg.lv,
                    pvp = (cfg.pvpLv -1) * 4, // 服务器的换算
                    avatar = string.Empty,
                    framework = 0,
                    lsag = 0
                },
                teamId = 0,
            };
            pdp.soldiers.Add(new ProtoSoldier
            {
                mId = cfg.heros[0].mId,
                skinIdx = cfg.heros[0].skinIdx,
            });
            return pdp;
        }


    	internal override void ToEveryTarget(garderel.cfg.skill skillCfg, List<garderel.simulate.EntityId> targets, bool isPhysic, IDelayCall skiImpl = null)
    	{
            // All hits of this cast share one unique id. The effect index is drawn once by weight
            // from room.rand, so every target gets the same effect; -1 means the skill has no
            // effects.
            int uniqueId = room.IncThenGetUniqueId();
            int effChose = skillCfg.effects.Count > 0 ? room.rand.Select(skillCfg.effects, it => it.weight) : -1;
    		for(int i = 0; i < targets.Count; ++i)
    		{
    			var tgt = this.room.objs.Get(targets[i]);
    			// Targets no longer present in the room are skipped.
    			if(tgt != null)
    			{
                    tgt.Attacked(this, skillCfg, effChose, skiImpl, uniqueId);
    			}
    		}
            if(effChose >= 0)
            {
                // The chosen effect's toMe part goes to the player's bastion once per cast, not
                // once per target.
                this.bastion.buff.ToMe(skillCfg.effects[effChose].toMe, skiImpl, uniqueId);
            }
        }
        //玩家的话不需要缓存伤害
        public void RecordHurt(int deltaHp)
        {
        }
    }
}
