/*
 * Fixed int identifiers held as constants in a struct that has no fields or methods; being const,
 * each value is copied into the code that uses it. They fall in three ranges: Pvp_ entries at
 * 100053 and 100054, D3_ entries from 102003, and a range from 103001.
 */
namespace res
{
    public struct FX
    {
        public const int Pvp_Finish = 100053;
        public const int Pvp_Replaced = 100054;
        public const int D3_SelectValid = 102003;
        public const int D3_SelectInvalid = 102004;
        public const int D3_SkillGet = 102005;
        public const int D3_SkillHave = 102006;
        public const int D3_SkillNone = 102007;
        public const int D3_SkillMove = 102008;
        public const int D3_Prepared = 102009;
        public const int D3_SkillArrow = 102010;
        public const int D3_SplashGo = 102017;
        public const int D3_SplashRet = 102018;
        public const int D3_MapHasTask = 102019;
        public const int D3_MapDoing = 102020;
        public const int D3_MapDrop = 102021;
        public const int D3_PvpShopNotBuy = 102022;
        public const int D3_NdjChange = 102023;
        public const int D3_ValidSkiArea = 102024;
        public const int D3_PlaceAnswerWrong = 102025;
        public const int D3_CampBlue = 102026;
        public const int D3_CampRed = 102027;
        public const int D3_CampSelf = 102028;
        public const int D3_RaxAdd = 102029;
        public const int D3_RaxRmv = 102030;
        public const int D3_RaxLvUpTip = 102031;
        public const int D3_RaxLvUp = 102032;
        public const int D3_HeroLvUp = 102033;
        public const int D3_PassGate = 102034;
        public const int D3_RaxGridTip = 102035;
        public const int D3_RaxGridValidTip = 102036;
        public const int D3_Shield = 102037;
        public const int D3_Reborn = 102038;
        /// <summary>
        /// D3_Emit opens the 103001 range; D3_Recom and Rax_Lv follow at 103013 and 103014.
        /// </summary>
        public const int D3_Emit = 103001;
        public const int D3_Recom = 103013;
        public const int Rax_Lv = 103014;
    }
}
