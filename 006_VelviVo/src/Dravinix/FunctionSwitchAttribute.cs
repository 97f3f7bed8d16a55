// Names a server-controlled function switch (its description) on the check that reads it; carried, not read.
using System;

namespace Dravinix
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class FunctionSwitchAttribute : Attribute
    {
        public string Description { get; }

        public FunctionSwitchAttribute(string description) { Description = description; }
    }
}
