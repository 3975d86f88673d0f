/*
 * Lifecycle callbacks; DB implements IModule and INewPlayer, opening its file on OnMainEnter and
 * emptying its tables on OnNewPlayer.
 */
namespace garderel
{
    public interface IModule
    {
        void OnLogin();
        void OnLogout();
        void OnMainEnter();
        void OnMainExit();
    }

    public interface INewPlayer
    {
        void OnNewPlayer(long playerId);
    }

    public interface IGameEvent
    {
        void OnStartGame();
        void OnStopGame();
    }
}
