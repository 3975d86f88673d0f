/*
 * Sets out what a fight needs from a player: its identity, camp, detail data or robot data, its
 * link state and its load progress, plus hooks for disconnect, reconnect and progress updates.
 */
using garderel.vellabex;

namespace garderel
{
    public interface IPlayer
    {
        long playerId { get; }

        Camp camp { get; }

        ProtoDetailPlayer pdp { get; }

        GMapPvpLoadNotify.Robot robot { get; }

        bool linkbroken { get; }

        int loadProgress { get; }

        void OnLinkBroken();

        /// <summary>
        /// The value is passed through to the implementation; IPlayerImpl treats a positive value
        /// as a step id to resync from.
        /// </summary>
        void OnReconnect(int value);

        void SetLoadProgress(int loadProgress);
    }
}
