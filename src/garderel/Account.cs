/*
 * Keeps the client's login state: a platform account saved in PlayerPrefs and restored on
 * construction, the server session details set after authentication, and the player record synced
 * from the server. AuthModule moves between State values: PlatformAuthorized on construction or
 * LoginQQWX, AccountAuthorized after AuthLogin, and None after Logout or Forget. Static
 * ParamActions fire on auth changes, platform info changes and player syncs. Player works out its
 * level and its progress by comparing totalExp with the playerExp table records.
 */
using garderel.tab;
using System;
using config;
using UnityEngine;

namespace garderel {
    public class Account {
        public int type; //平台类型
        public string openId; //openId
        public long loginTime; //登录时间(对于jwt有效)
        public UserInfo userInfo = new UserInfo();
    }

    public class Player {
        public long id;
        public string name;
        public string avatar;
        public int framwork;
        public int totalExp;
        public long onlineTime;
        public long loginAt;
        public long support; //点赞数
        public int lvl {
            get {
                // The level is the lv of the last table record whose totalExp threshold is at or
                // below the player's totalExp.
                return CSingleton<playerExp>.Inst().RecordList.FindLast(it => {
                    return totalExp >= it.totalExp;
                }).lv;
            }
        }
        public RangeValue exp {
            get {
                // The progress is the exp earned above the reached record's threshold, out of the
                // gap to the next record. For example, thresholds 0, 100 and 250 with a totalExp
                // of 130 give i = 1 and RangeValue(30, 150).
                int i = CSingleton<playerExp>.Inst().RecordList.FindLastIndex(it => {
                    return totalExp >= it.totalExp;
                });
                var e = CSingleton<playerExp>.Inst().RecordList[i];
                if (i + 1 < CSingleton<playerExp>.Inst().RecordList.Count) {
                    var ne = CSingleton<playerExp>.Inst().RecordList[i + 1];
                    return new RangeValue(totalExp - e.totalExp, ne.totalExp - e.totalExp);
                }
                // The last record has no next threshold, so the second value is fixed at 1.
                return new RangeValue(totalExp - e.totalExp, 1);

            }
        }
    }

    public class AuthModule : Singleton<AuthModule> {
        /// <summary>
        /// The account is saved in PlayerPrefs under the lowercased type name.
        /// </summary>
        static string key = typeof(Account).Name.ToLower();

        public static Util.ParamActions onAuthState = new Util.ParamActions();
        public static Util.ParamActions onPlatformAuthInfo = new Util.ParamActions();
        public static Util.ParamActions onPlayer = new Util.ParamActions();

        public enum State {
            None,
            PlatformAuthorized,
            AccountAuthorized,
        }

        State m_state;
        Account m_account;

        int m_srvId;
        string m_addr;
        string m_authResult;

        Player m_player;

        public State state {
            get {
                return m_state;
            }
        }
        public Account account {
            get {
                return m_account;
            }
        }
        public int srvId {
            get {
                return m_srvId;
            }
        }
        public string addr {
            get {
                return m_addr;
            }
        }
        public string authResult {
            get {
                return m_authResult;
            }
        }
        public Player player {
            get {
                return m_player;
            }
        }

        /// <summary>
        /// This is true when there is no account, or when more than 59 * 120 = 7080 Clock units
        /// have passed since loginTime; both sides come from Util.Helper.Clock, so the units match.
        /// </summary>
        public bool platformAuthorizedInvalid {
            get {
                return m_account == null || (long)Util.Helper.Clock(DateTime.Now) - m_account.loginTime > 59 * 120;
            }
        }

        public AuthModule() {
            try {
                // If reading the saved account fails, it falls back to an account with type -1.
                m_account = DeJson.Serializer.Read<Account>(PlayerPrefs.GetString(key));
            } catch {
                m_account = new Account() { type = -1 };
            }

            // On platforms other than Android and iOS, the type is forced to 0, and an account is
            // created if none was read.
            if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
                if (m_account == null) {
                    m_account = new Account();
                }
                m_account.type = 0;
            }

            // The state starts as PlatformAuthorized no matter what was restored.
            m_state = State.PlatformAuthorized;
        }

        public void LoginQQWX(AccountType type, string openId) {
            // loginTime is stamped with the same clock that platformAuthorizedInvalid compares
            // against, and the account is saved so the constructor restores it on the next launch.
            m_account = new Account() { type = (int)type, openId = openId, loginTime = Util.Helper.Clock(DateTime.Now) };
            PlayerPrefs.SetString(key, DeJson.Serializer.Write(m_account));

            m_state = State.PlatformAuthorized;
        }

        public void AuthLogin(int srvId, string addr, string authResult) {
            m_srvId = srvId;
            m_addr = addr;
            m_authResult = authResult;

            // The session details are stored before onAuthState fires, so listeners can already
            // read srvId, addr and authResult.
            m_state = State.AccountAuthorized;
            onAuthState.Fire();
        }

        public void SetUserInfo(UserInfo userInfo) {
            // After Forget the account is null and the call does nothing; userInfo is changed in
            // memory only and is not saved to PlayerPrefs.
            if (m_account != null) {
                m_account.userInfo = userInfo;
                onPlatformAuthInfo.Fire();

            }
        }

        public void PlayerSync(Player player) {
            m_player = player;
            onPlayer.Fire();
        }

        public long OnlineTime() {
            // Adds the stored onlineTime to the seconds since loginAt, using server time converted
            // from ms to seconds. For example, 3600 + 1,500,000 / 1000 - 1000 = 4100. PlayerSync
            // must have run first.
            return m_player.onlineTime + Util.TimerManager.Inst().serverTimeMs/1000 - m_player.loginAt;
        }

        public static long MyId() {
            return AuthModule.Inst().m_player.id;
        }
        public void Logout() {
            // The account and session fields stay as they are; only the state changes.
            m_state = State.None;
            onAuthState.Fire();
        }

        public void Forget() {
            // Unlike Logout, this also removes the saved account and clears m_account, so
            // platformAuthorizedInvalid becomes true.
            if (PlayerPrefs.HasKey(key)) {
                PlayerPrefs.DeleteKey(key);
            }
            m_account = null;
            m_state = State.None;

            onAuthState.Fire();
        }
    }
}
