/*
 * Runs QQ and WX logins on Android through two Java objects and turns their results into C#
 * events. Initialize attaches a Receiver component to the given GameObject. It then constructs the
 * Java objects with that object's name and the names of the Receiver methods that take the
 * results. Login results fire onLogin with the account type and id; profile JSON is parsed into a
 * shared UserInfo shape that fires onGetInfo. On other platforms nothing is created and the login
 * calls do nothing.
 */
using UnityEngine;
using Util;

public class UserInfo
{
    public AccountType type;
    public string name = string.Empty;
    public Gender sex;
    public int year;
    public string province = string.Empty;
    public string city = string.Empty;
    public string icon = string.Empty;
}

public class QQWX : Singleton<QQWX>, IPluginLib
{
    // Java 中的 QQLogin 和 WXLogin 类的类名：
    const string qqLoginClassName = "com.syvenex.tts.QQLogin";
    const string wxLoginClassName = "com.syvenex.tts.WXLogin";

    public static Param2Actions<AccountType, string> onLogin = new Param2Actions<AccountType, string>();
    public static Param1Actions<UserInfo> onGetInfo = new Param1Actions<UserInfo>();

    /// <summary>
    /// Only nickname, gender, province, city, year and figureurl_qq are copied into UserInfo.
    /// </summary>
    private class QQUserInfo
    {
        public string nickname;
        public string gender;
        public string province;
        public string city;
        public string year;
        public string figureurl_qq;
        public string figureurl_qq_1;
        public string figureurl_qq_2;
        public string figureurl;
        public string figureurl_1;
        public string figureurl_2;
    }

    /// <summary>
    /// sex is a string code: "1" maps to MALE, "2" to FEMALE, and anything else to UNKNOW. country
    /// is not copied.
    /// </summary>
    private class WXUserInfo
    {
        public string nickname;
        public string sex;
        public string province;
        public string city;
        public string country;
        public string headimgurl;
    }

    /// <summary>
    /// These private methods have no C# callers here; only their names are passed to the Java
    /// objects in Initialize.
    /// </summary>
    private class Receiver : MonoBehaviour
    {
        // 为 QQ 监听器用：
        private void QQLoginResult(string id)
        {
            onLogin.Fire(AccountType.QQ, id);
        }

        // 为 WX 监听器用：
        private void WXLoginResult(string id)
        {
            onLogin.Fire(AccountType.WEIXIN, id);
        }

        private void GetQQInfoResult(string info)
        {
            QQUserInfo qqInfo = DeJson.Serializer.Read<QQUserInfo>(info);

            // A missing or non-numeric year leaves y at 0.
            int y = 0;
            int.TryParse(qqInfo.year, out y);

            onGetInfo.Fire(new UserInfo
            {
                type = AccountType.QQ,
                name = qqInfo.nickname,
                sex = qqInfo.gender == "男" ? Gender.MALE : (qqInfo.gender == "女" ? Gender.FEMALE : Gender.UNKNOW),
                year = y,
                province = qqInfo.province,
                city = qqInfo.city,
                icon = qqInfo.figureurl_qq
            });
        }

        private void GetWXInfoResult(string info)
        {
            WXUserInfo wxinfo = DeJson.Serializer.Read<WXUserInfo>(info);
            // The nickname is re-decoded before use, so either the decoded text or "unknown code"
            // becomes the name.
            wxinfo.nickname = Decode(wxinfo.nickname);
            onGetInfo.Fire(new UserInfo
            {
                type = AccountType.WEIXIN,
                name = wxinfo.nickname,
                sex = wxinfo.sex == "1" ? Gender.MALE : (wxinfo.sex == "2" ? Gender.FEMALE : Gender.UNKNOW),
                year = 0,
                province = wxinfo.province,
                city = wxinfo.city,
                icon = wxinfo.headimgurl
            });
        }

        /// <summary>
        /// Tries each encoding in order and takes the first whose encode-then-decode round trip
        /// reproduces str, then reads those bytes as UTF-8. Encodings that are unavailable throw
        /// and are skipped. Returns "unknown code" when none of them round-trips.
        /// </summary>
        private string Decode(string str)
        {
            string[] codes = { "GB2312", "ISO-8859-1", "UTF-8", "GBK", "Big5", "UTF-16LE", "Shift_JIS", "EUC-JP" };
            for (int i = 0; i < codes.Length; i++)
            {
                try
                {
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding(codes[i]);
                    byte[] bytes = enc.GetBytes(str);
                    if (str == enc.GetString(bytes))
                    {
                        return System.Text.Encoding.UTF8.GetString(bytes); //bytes转换
                    }
                }
                catch (System.Exception)
                {

                }
            }
            return "unknown code";
        }
    }

    internal AndroidJavaObject wxJo;
    internal AndroidJavaObject qqJo;

    public void Initialize(AndroidJavaClass unityPlayer, AndroidJavaObject toaster, GameObject msgReceiver, bool debugMode)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            msgReceiver.AddComponent<Receiver>();
            // The activity reference is disposed once both constructors, which take it as their
            // first argument, have run.
            using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                qqJo = new AndroidJavaObject(qqLoginClassName, currentActivity, msgReceiver.name, "QQLoginResult", "GetQQInfoResult");
                wxJo = new AndroidJavaObject(wxLoginClassName, currentActivity, msgReceiver.name, "WXLoginResult", "GetWXInfoResult");
            }
        }
    }

    public void UnInitialize()
    {


    }

    public void Update()
    {


    }


    /////////////////////////////////////////////////////////////
    public void QQLogin()
    {
        // qqJo and wxJo exist only after Initialize has run on Android, and the same platform
        // check guards these calls.
        if (Application.platform == RuntimePlatform.Android)
        {
            qqJo.Call("login");
        }
    }

    public void WXLogin()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            wxJo.Call("login");
        }
    }
}
