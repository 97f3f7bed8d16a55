// Event-name holders for Messenger that some files use instead of MessengerName; each value is the string its listeners register with.
public static class EffectMessageString
{
    public const string EndingAeroHorizRoll = MessengerName.MSG_EndingAeroHorizRoll;
    public const string EndAero = MessengerName.MSG_EndAero;
}

public static class LogicGameEvent
{
    public const string UnitDie = MessengerName.MSG_UnitDie;
}

public static class ListenerKey
{
    public const string UserProfileUpdate = "UserProfileUpdate";
}

/// <summary>Event names whose ToString() is the event string.</summary>
public enum MessageString
{
    ResetCameraoffsetTFRot,
}
