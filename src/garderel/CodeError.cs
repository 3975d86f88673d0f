/*
 * Gathers integer result codes as constants with no behaviour. Values fall in bands: 0, 1 to 3,
 * 100 to 106, 306, 1001 to 1009, 3000 to 3017, 4001 to 4004, 10001, 20001 and 100001 to 100053.
 * Each constant has a distinct value, so a code maps back to at most one name.
 */
namespace garderel
{
    public class CodeError
    {
        /// <summary>
        /// Succeed is the only zero value; every other constant is positive.
        /// </summary>
        public const int Succeed = 0;
        public const int ConfigError = 1;
        public const int G2gDataAsync = 2;
        public const int RpcTimeout = 3;
        public const int VersionMissMatch = 100;
        public const int ConnectTimeOut = 101;
        public const int ConnectFailed = 102;
        public const int ServerClosed = 103;
        public const int DataBroken = 104;
        public const int ProtoParseFailed = 105;
        public const int ProtoExeFailed = 106;
        /// <summary>
        /// Fight (3000) opens the 3000 band, which Pet_InFight, the Wish_ codes, Tower_EventInvalid
        /// and Pet_NeedBuy continue below.
        /// </summary>
        public const int Fight = 3000;

        /// <summary>
        /// 1005 is not assigned in this group.
        /// </summary>
        public const int AccountPwdInvalid = 1001;
        public const int AccountAlreadyUsed = 1002;
        public const int AccountNotExisted = 1003;
        public const int PwdWrong = 1004;
        public const int NameAlreadyUsed = 1006;
        public const int NameEmpty = 1007;
        public const int AccountVisitor = 1008;
        public const int NameInvalid = 1009;

        public const int Chat_AudioDelete = 306; // 语音被删除

        public const int Pet_InFight = 3001; // 宠物在当前副本中已经被使用

        public const int Wish_Doing = 3002;
        public const int Wish_AlreaySteal = 3003;
        public const int Wish_Protect = 3004;

        public const int Tower_EventInvalid = 3005; // 过期事件请求

        // Pet
        public const int Pet_NeedBuy = 3017; //需要充值购买能力

        //Package
        public const int Package_Full = 4001; // 背包已经满了
        public const int Package_NotEnoughMats = 4003; // 背包不足
        public const int Serv = 4004;

        /// <summary>
        /// Token_NotEnough (10001) and Token_Notenough (100021) differ only in the case of one
        /// letter and carry the same note, yet they are different numbers, so each matches only its
        /// own value.
        /// </summary>
        public const int Token_NotEnough = 10001; // 货币不足

        public const int Archive_ServerNewer = 20001; // 存档有更新版本,客户端需要选择

        /// <summary>
        /// Shop_SoldOut at 100018 sits among the codes listed after it, and 100017 is unassigned.
        /// </summary>
        public const int Shop_SoldOut=100018;//物品售罄
        //开放条件类型
        public const int InCondType_WaveDone = 100001;//波次完成
        public const int InCondType_QuestionRight = 100002;//回答X题正确
        public const int InCondType_QuestionRightCombo = 100003;//连续回答正确X题
        public const int InCondType_ScoreGet = 100004;//获得X分
        public const int InCondType_KillAnyMonster = 100005;//杀死X怪物个数
        public const int InCondType_KillSpecMonster = 100006;//杀死特定怪物个数
        public const int InCondType_TimeCounter = 100007;//消耗X秒钟
        public const int InCondType_QuestionWrong = 100008;//回答X题错误

        /// <summary>
        /// CondType_ codes 100009 to 100014 follow straight on from the InCondType_ codes 100001 to
        /// 100008, in the same range as the other 1000xx codes, so a new code must avoid every
        /// listed value.
        /// </summary>
        public const int CondType_PlayerLv = 100009;//角色等级
        public const int CondType_TaskId = 100010;//特定任务
        public const int CondType_MapId = 100011;//特定地图
        public const int CondType_Achieve = 100012; // 成就
        public const int CondType_Repute = 100013; //声望
        public const int CondType_Pet = 100014; // 宠物


        public const int MapPVE_FirstDrop = 100015; // 地图首次掉落已经获得
        public const int MapPVE_RefreshDrop = 100016; // 地图QUOTA已经达到
        public const int RawBook_Delete = 100019; // 生字本数量不足
        public const int RawBook_Message = 100020; // 生字本数量上限
        public const int Token_Notenough = 100021; // 货币不足
        public const int Corresponding_Courses = 100022; // 该课程下资源尚未更新
        public const int RawBook_Des = 100023; //编辑生字本
        public const int RawBook_Add = 100024; //添加生字本

        public const int Friend_Apply = 100025;
        public const int Friend_Shield = 100026;
        public const int Friend_Delete = 100027;
        public const int Black_Remove = 100028;
        public const int Friend_full = 100029;
        public const int Black_full = 100030;
        public const int Apply_Success = 100031;
        public const int No_Send = 100032;

        // Item_Gain,确认获得物品提示
        public const int Item_Gain = 100033;

        // 请求达到标准
        public const int Get_Award = 100034;

        public const int Buy_Success = 100035; // 购买成功

        // 材料不足
        public const int Material_Notenough = 100036;

        public const int Friend_Have = 100037; // 已经是好友
        public const int Buy_Cell = 100038; // 扩充背包,是否购买

        public const int Already_Have = 100039;//已经拥有
        public const int Spell_Tip = 100040;//拫写提示

        /// <summary>
        /// 100042 to 100052 are unassigned between Pvp_Match and Pvp_Finish.
        /// </summary>
        public const int Pvp_Match = 100041;

        public const int Pvp_Finish = 100053;//pvp比赛结束界面
    }
}
