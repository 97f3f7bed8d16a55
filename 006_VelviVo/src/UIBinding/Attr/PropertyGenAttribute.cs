// The game's UI binding framework: marks a member whose binding property is generated (own code; carries its argument only).
using System;

namespace UIBinding.Attr
{
    public class PropertyGenAttribute : Attribute { public readonly string Default; public PropertyGenAttribute(string defaultValue = null) { Default = defaultValue; } }
}
