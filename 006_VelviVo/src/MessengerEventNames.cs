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

/// <summary>Aerobatic event names (Messengers.MessegersType.X in the player controls).</summary>
public static class Messengers
{
    public static class MessegersType
    {
        public const string ShowAutopilot = "ShowAutopilot";
        public const string StartAerobatic = MessengerName.MSG_StartAerobatic;
        public const string ResetCameraoffsetTFRot = MessengerName.MSG_AeroResetCameraoffsetTFRot;
        public const string ResetCameraAero = MessengerName.MSG_AeroResetCameraAero;
        public const string StopResetCameraAero = MessengerName.MSG_AeroStopResetCameraAero;
        public const string ResetAeroRotate = MessengerName.MSG_AeroResetAeroRotate;
        public const string ResetFlyControl = MessengerName.MSG_AeroResetFlyContorl;
    }
}
