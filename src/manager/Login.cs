using garderel;
using garderel.archive;
using garderel.vellabex;

/// <summary>
/// The Login state's work: with a platform account held it opens the logic server at GamePath's
/// address and logs in (account, then player, creating the player from the platform's user info
/// when the account has none), then enters Main. A failure stops the session, logs the account
/// out and returns to Login with the reason as the state's value.
/// </summary>
public class Login : Singleton<Login>, IModule
{
    public void OnLogin()
    {
        if (AuthModule.Inst().state != AuthModule.State.PlatformAuthorized) return;

        var account = AuthModule.Inst().account;
        HttpNetwork.http.StartGame(GamePath.debug.logicURL, Failed);
        HttpNetwork.http.Communicate(new AccountLoginRequest { type = account.type, account = account.openId });
    }

    public void OnLogout()
    {
        HttpNetwork.http.StopGame();
    }

    public void OnMainEnter() { }

    public void OnMainExit() { }

    public static void Failed(int reason)
    {
        HttpNetwork.http.StopGame();
        AuthModule.Inst().Logout();
        Singleton<StateManager>.Inst().PopWithFailed(StateType.Login, reason);
    }

    public static void OnAccountLogin(AccountLoginResponse rsp)
    {
        if (rsp.ret != AccountLoginResponse.Result.Norm)
        {
            Failed((int)rsp.ret);
            return;
        }
        AuthModule.Inst().AuthLogin(rsp.srvId, rsp.ipAddr, rsp.account);
        HttpNetwork.http.Communicate(new LoginRequest { account = rsp.account, icon = AuthModule.Inst().account.userInfo.icon });
    }

    public static void OnLogin(LoginResponse rsp)
    {
        if (rsp.ret != 0)
        {
            Failed(rsp.ret);
            return;
        }
        if (rsp.status == LoginResponse.Result.NeedPlayer)
        {
            var userInfo = AuthModule.Inst().account.userInfo;
            HttpNetwork.http.Communicate(new PlayerCreateRequest { account = AuthModule.Inst().authResult, name = userInfo.name, icon = userInfo.icon });
            return;
        }
        if (rsp.recoverPvp) MMOWatcher.Inst().RecoverPvp(AuthModule.Inst().addr);
    }

    public static void OnPlayerCreate(PlayerCreateResponse rsp)
    {
        if (rsp.ret != 0)
        {
            Failed(rsp.ret);
            return;
        }
        HttpNetwork.http.Communicate(new LoginRequest { account = AuthModule.Inst().authResult, icon = AuthModule.Inst().account.userInfo.icon });
    }

    /// <summary>
    /// The first player notice of a session names the player's archive and enters Main.
    /// </summary>
    public static void OnPlayer(PlayerNotify no)
    {
        AuthModule.Inst().PlayerSync(new garderel.Player
        {
            id = no.playerId,
            name = no.name,
            avatar = no.icon,
            totalExp = no.totalExp,
            onlineTime = no.onlineTime,
            loginAt = no.loginAt,
            support = no.support,
        });
        if (Singleton<StateManager>.Inst().state == StateType.Main) return;
        Util.Logger.Instance.Info("player " + no.playerId + " " + no.name);
        DB.Inst().OnNewPlayer(no.playerId);
        Singleton<StateManager>.Inst().Change(StateType.Main, 0);
    }
}
