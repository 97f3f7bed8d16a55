// Marks the activity type an activity page shows; carried, not read.
using System;

namespace Dravinix
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityTypeAttribute : Attribute
    {
        public ActivityType Type { get; }

        public ActivityTypeAttribute(ActivityType type) { Type = type; }
    }
}
