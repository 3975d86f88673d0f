/*
 * Gives fight code the map definition, the players and a helper, and lets it broadcast or send
 * protos, report load progress and resync a player.
 */
using garderel.cfg;

namespace garderel
{
    public interface IContextFight : IContextRunnable
    {
        gmapdef gmapdef { get; }
        IPlayer[] players { get; }
        IHelper helper { get; }

        /// <summary>
        /// The except argument names one player id to leave out of the broadcast; its default is 0.
        /// </summary>
        void Broadcast(object proto, long except = 0);
        void Send(long playerId, object proto);
        void UpdateLoadProgress(long playerId, int progress);
        void ReSync(IPlayer player, int reconnectStepId);
    }
}
