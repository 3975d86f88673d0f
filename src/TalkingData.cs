/*
 * Starts a TalkingDataGA analytics session on Initialize, registering the device's unique
 * identifier as the account, and ends the session on UnInitialize; Update does nothing.
 */
using UnityEngine;
using Util;

public class TalkingData : Singleton<TalkingData>, IPluginLib
{
    // https://support.talkingdata.com/c/cn-support/developer-documentation/cn-documents-2.0/cn-documents-2.0-coming-soon-3/talkinggame-tga-csharp-sdk-document

    const string appId = "YOUR_TALKINGDATA_APP_ID";

    TDGAAccount account;

    public void Initialize(AndroidJavaClass unityPlayer, AndroidJavaObject toaster, GameObject msgReceiver, bool debugMode)
    {
        TalkingDataGA.OnStart(appId, "your_channel_id");
        // The account is keyed by device, so every player on one device shares it.
        account = TDGAAccount.SetAccount(SystemInfo.deviceUniqueIdentifier);
    }

    public void UnInitialize()
    {
        TalkingDataGA.OnEnd();
    }

    public void Update()
    {
    }
}
