// Event names and the listener wrapper that the UI pages reach as "Messegers" (the page namespace's own holder).
using System;

namespace VelviVo
{
    public static class Messegers
    {
        public const string UserProfileUpdate = "UserProfileUpdate";
        public const string ReclaimEquipmentSuccess = "ReclaimEquipmentSuccess";
        public const string MSG_InEquipInstallPage = MessengerName.MSG_InEquipInstallPage;

        public static class Update
        {
            public const string UserProfile = UserProfileUpdate;
        }

        /// <summary>Wraps a listener; converts to the Action that Messenger takes, so two wrappers of one method remove each other.</summary>
        public sealed class Callback
        {
            private readonly Action _handler;
            public Callback(Action handler) { _handler = handler; }
            public static implicit operator Action(Callback callback) => callback?._handler;
        }
    }
}
