/*
 * Shared game enums, constant sets and small value structs used by the cfg tables and the runtime.
 * Several enums use single-bit values, so members can share one int without overlap. Others number
 * their members in blocks: EffectType by hundreds, and the ClueType constants in two ranges. The
 * runtime interfaces pair a per-tick Run that takes elapsed milliseconds with link-loss, reconnect
 * and teardown hooks.
 */
namespace garderel{
	/// <summary>
	/// Ids start at 1001, so the default value 0 has no named member.
	/// </summary>
	public enum ActivityType {
		Days9=1001,
		NewTerm=1002,
		CrayBuy=1003,
		CrayDraw=1004,
		PetCollect=1005,
		Online=1006,
		Study=1007,
	}
	/// <summary>
	/// Apart from Unknown, members are distinct bits (1, 2, 4, 8), so a mask such as Blue|Red
	/// equals 3 and collides with no single camp.
	/// </summary>
	public enum Camp {
		Unknown=0,
		Blue=1,
		Red=2,
		Monster=4,
		Neutral=8,
	}
	public enum CardType {
		None=0,
		Rax=1,
		Ski=2,
		REvent=3,
		Equipment=4,
		Talent=5,
	}
	public enum ChatChannelType {
		Unknown=0,
		Private=1,
		World=2,
	}
	public enum ChatMessageType {
		Unknown=0,
		Text=1,
		Emotion=2,
		Audio=3,
	}
	/// <summary>
	/// A struct of int constants rather than an enum, so values pass as plain ints. NF_ ids sit in
	/// 1–10 and AB_ ids in 101–119, and a reused number would make two constants indistinguishable.
	/// </summary>
	public struct ClueType {
		public const int NF_Item=1;
		public const int NF_Login=2;
		public const int NF_LuckyDraw=3;
		public const int NF_ShopBuy=4;
		public const int NF_Token=5;
		public const int NF_OnlineTime=6;
		public const int NF_GMapDef=7;
		public const int NF_GMapDefWin=8;
		public const int NF_Study=9;
		public const int NF_RaxStep=10;
		public const int AB_PlayerLv=101;
		public const int AB_PvpLv=102;
		public const int AB_GMapDef=103;
		public const int AB_GMapDefWin=104;
		public const int AB_KnowReview=105;
		public const int AB_KnowWrong=106;
		public const int AB_KnowSyntax=107;
		public const int AB_KnowStudy=108;
		public const int AB_TotalOnline=109;
		public const int AB_TotalDayLogin=110;
		public const int AB_TotalCharge=111;
		public const int AB_ShopBuy=112;
		public const int AB_LuckyDraw=113;
		public const int AB_Token=114;
		public const int AB_RaxUnlock=115;
		public const int AB_RaxStepMax=116;
		public const int AB_RaxStepCount=117;
		public const int AB_HeroId=118;
		public const int AB_HeoUnlock=119;
	}
	public enum CombatResult {
		None=0,
		Blue=1,
		Red=2,
		Draw=3,
	}
	public enum DropType {
		Itm=1,
		Obj=2,
		Ski=3,
		Tal=4,
		Res=5,
	}
	public struct EffAttr {
		public EffectType type;
		public int valueType;
		public int value;
		public int param;
	}
	/// <summary>
	/// Values are grouped by hundreds and declared out of numeric order, e.g. HpCur=119 follows
	/// HpMax=101 and DefensePenetrate=208 follows ShieldPenetrate=202. A new member needs a value
	/// unused in its block, since a repeated value aliases two names.
	/// </summary>
	public enum EffectType {
		HpMax=101,
		HpCur=119,
		HpLost=120,
		DefenseDamage=121,
		Shield=102,
		Attack=103,
		Defense=104,
		CritRate=105,
		CritValue=106,
		HitRate=107,
		DoggleRate=108,
		MoveSpeed=109,
		AttackSpeed=110,
		SkillSpeed=111,
		ReflectDamage=112,
		BloodSuck=113,
		Sputter=114,
		DebuffResist=115,
		DamageBlock=116,
		FinalReduceAsTarget=117,
		FinalReduceAsCaster=118,
		HpOverflow=122,
		CureAlter=201,
		ShieldPenetrate=202,
		DefensePenetrate=208,
		SummonLifeTime=203,
		SummonAttrAppend=204,
		WeakAttack=205,
		SkillDamageConst=206,
		SkillCD=207,
		SkillDistance=209,
		SkillReplace=210,
		Dizz=301,
		Freeze=302,
		Silent=303,
		Chaos=304,
		Dot=305,
		Holy=401,
		Immune=402,
		Sneak=403,
		Unreal=404,
		Dispel=501,
		Morph=502,
		Summon=503,
		FlashInto=504,
		Ligtening=505,
		SoulChain=506,
		Reborn=507,
		LifeCut=508,
		Jeer=509,
		Pull=510,
		Swallow=511,
		Robbery=512,
		Rush=513,
		Back2City=514,
		PhysicKillExplode=515,
	}
	/// <summary>
	/// GroundSky=3 equals Ground|Sky, the value with both bits set.
	/// </summary>
	public enum GroundFly {
		Ground=1,
		Sky=2,
		GroundSky=3,
	}
	public interface IRunnable {
		void Run(int deltaMs);
	}
	/// <summary>
	/// Combines Net.IDispatch with IRunnable; Run receives elapsed milliseconds, and the link hooks
	/// take a player id.
	/// </summary>
	public interface IContextRunnable : Net.IDispatch, IRunnable {
		bool running { get; }
		void OnLinkBroken(long playerId);
		void OnReconnect(long playerId,int value);
		void UnInitialize();
	}
	public enum LiveEffectType {
		Coin=1,
		Interest=2,
		RaxBuy=3,
	}
	public struct LvExp {
		public int lv;
		public int exp;
		public bool MAX;
	}
	public enum MissionMsgType {
		KillFish=3,
		QuestionRight=4,
		QuestionWrong=5,
	}
	public enum NpcFuncType {
		None=0,
		Gate=1,
		Carrier=2,
		Dialog=3,
	}
	public enum Obj3DShape {
		None=0,
		Circle=1,
		Rect=2,
	}
	/// <summary>
	/// Unknown aside, members are single bits (1, 2, 4, 8), so kinds can be OR-ed into one mask.
	/// </summary>
	public enum Obj3DType {
		Unknown=0,
		Player=1,
		Monster=2,
		Npc=4,
		Rax=8,
	}
	public enum PlayerResult {
		None=0,
		Win=1,
		Lose=2,
		Draw=3,
	}
	/// <summary>
	/// Each state is its own bit, and Normal=0 means no bits set. Dead=int.MinValue is the sign
	/// bit, so any value with Dead set is negative, while DeadNow=1&lt;&lt;30 is the highest
	/// positive bit.
	/// </summary>
	public enum PlayerState {
		Normal=0,
		Silent=1,
		Chaos=2,
		Morph=4,
		Dizz=8,
		Freeze=16,
		Holy=32,
		Fear=64,
		Speed=512,
		Sneak=1024,
		Unreal=2048,
		Reborn=4096,
		DeadNow=1<<30,
		Dead=int.MinValue,
	}
	/// <summary>
	/// All=31 is 1+2+4+8+16, the OR of every other member, so a mask test against All matches any
	/// profession.
	/// </summary>
	public enum Prof {
		Hero=1,
		Building=2,
		Warrior=4,
		Magician=8,
		Assassin=16,
		All=31,
	}
	/// <summary>
	/// Front, Middle and End are bits 1, 2 and 4, so ranges combine, e.g. Front|End is 5.
	/// </summary>
	public enum RangeType {
		None=0,
		Front=1,
		Middle=2,
		End=4,
	}
	public enum SkillType {
		Skill=0,
		Talent=1,
		Glory=2,
		Jiban=3,
		SkiLive=4,
	}
	public enum UnlockType {
		None=0,
		PlayerLv=1,
		PvpRepute=2,
		Ablity=3,
	}
}
