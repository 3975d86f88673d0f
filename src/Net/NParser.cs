/*
 * Holds numeric constants and packs a player id with the server id in the high 32 bits and a uid
 * in the low 32: FirstPlayerId(5) is 21474836480, which parses back to server 5 and uid 0.
 */
namespace Net
{
    public struct NParser
    {
        public const int Account  = 0;  // 账号, 硬编码
        public const int Dns      = 1;
        public const int Unimportant = 2; // 非重要
        public const int Logic = 3; // 业务
        public const int Battle = 4; // 战斗

        public const int SRVMASK = 0xffffff;
        public static long /* playerId */ FirstPlayerId(int srvId)
        {
            return (long)srvId << 32;
        }

        public static int ParseFromPlayerId(long playerId)
        {
            return (int)(playerId >> 32);
        }

        public static int ParseUIdFromPlayerId(long playerId)
        {
            return (int)(playerId & 0xffffffffL);
        }

        public const int UPLOAD = 200000;
    }
}
