// Stand-in for the TalkingData game-analytics SDK (not served by any registry): every call is written
// to the engine's log as "[TalkingData] Call(args)"; nothing leaves the machine. Compiled into the game
// assembly, since the SDK's TDGAKV ships with the project's sources.
using System.Collections.Generic;

public static class TalkingDataGA
{
    internal static void Log(string call, params object[] args)
    {
        UnityEngine.Debug.Log("[TalkingData] " + call + "(" + string.Join(", ", args) + ")");
    }

    public static void OnStart(string appId, string channelId) { Log("OnStart", appId, channelId); }
    public static void OnEnd() { Log("OnEnd"); }

    public static void OnEvent(string actionId, TDGAKV[] parameters)
    {
        var kvs = new List<string>();
        if (parameters != null) foreach (var kv in parameters) kvs.Add(kv.key + "=" + kv.value);
        Log("OnEvent", actionId, "{" + string.Join(",", kvs) + "}");
    }
}

public class TDGAAccount
{
    public static TDGAAccount SetAccount(string accountId)
    {
        TalkingDataGA.Log("SetAccount", accountId);
        return new TDGAAccount();
    }
}

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        TalkingDataGA.Log("OnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }

    public static void OnChargeSuccess(string orderId) { TalkingDataGA.Log("OnChargeSuccess", orderId); }
    public static void OnReward(double virtualCurrencyAmount, string reason) { TalkingDataGA.Log("OnReward", virtualCurrencyAmount, reason); }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId) { TalkingDataGA.Log("OnBegin", missionId); }
    public static void OnCompleted(string missionId) { TalkingDataGA.Log("OnCompleted", missionId); }
    public static void OnFailed(string missionId, string cause) { TalkingDataGA.Log("OnFailed", missionId, cause); }
}
