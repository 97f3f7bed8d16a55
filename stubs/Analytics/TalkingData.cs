// Stand-in for the TalkingData analytics SDK: accepts every call and sends nothing.
using System.Collections.Generic;

namespace TalkingData { internal static class NamespaceMarker { } }
namespace TalkingDataGA { internal static class NamespaceMarker { } }

public enum TalkingDataProfileType { REGISTERED = 1 }

public class TalkingDataSDKConfig
{
    public static TalkingDataSDKConfig CreateConfig() { return new TalkingDataSDKConfig(); }
    public TalkingDataSDKConfig SetIMEIAndMEIDEnabled(bool enabled) { return this; }
    public TalkingDataSDKConfig SetMACEnabled(bool enabled) { return this; }
    public TalkingDataSDKConfig SetAppListEnabled(bool enabled) { return this; }
    public TalkingDataSDKConfig SetLocationEnabled(bool enabled) { return this; }
    public TalkingDataSDKConfig SetWifiEnabled(bool enabled) { return this; }
}

public class TalkingDataProfile
{
    public static TalkingDataProfile CreateProfile() { return new TalkingDataProfile(); }
    public void SetName(string name) { }
    public void SetType(TalkingDataProfileType type) { }
    public void SetProperty1(object value) { }
    public void SetProperty2(object value) { }
}

public class TalkingDataOrder
{
    public static TalkingDataOrder CreateOrder(string orderId, int totalPrice, string currencyType) { return new TalkingDataOrder(); }
    public TalkingDataOrder AddItem(string itemId, string category, string name, int unitPrice, int amount) { return this; }
}

public static class TalkingDataSDK
{
    public static void SetConfig(TalkingDataSDKConfig config) { }
    public static void SetVerboseLogDisable() { }
    public static void BackgroundSessionEnabled() { }
    /// <summary>
    /// Empty here, so no session, event, order or profile is ever reported. The real SDK sends them
    /// to its service.
    /// </summary>
    public static void InitSDK(string appId, string channelId, string custom) { }
    public static void StartA() { }
    public static void OnLogin(string profileId, TalkingDataProfile profile) { }
    public static void OnRegister(string profileId, TalkingDataProfile profile) { }
    public static void OnProfileUpdate(TalkingDataProfile profile) { }
    public static void OnEvent(string eventId, Dictionary<string, object> parameters) { }
    public static void OnPlaceOrder(TalkingDataOrder order, string profileId) { }
    public static void OnOrderPaySucc(TalkingDataOrder order, string paymentType, string profileId) { }
    public static void OnGuideFinished(string profileId, string content) { }
}
