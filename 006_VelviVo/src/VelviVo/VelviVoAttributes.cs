// The game's UI binding framework: marker attributes that pages in namespace VelviVo name without a using (own code; they carry their arguments only).
using System;

namespace VelviVo
{
    public class DatabindingPropertyAttribute : Attribute { public readonly bool Flag; public DatabindingPropertyAttribute(bool flag = false) { Flag = flag; } }
    public class BindPropertyAttribute : Attribute { public readonly Type Kind; public BindPropertyAttribute(Type kind) { Kind = kind; } }
    public class MonoBindingAttribute : Attribute { }
    public class AutoAssignAttribute : Attribute { }
    // [UIBinding("Name")] and [Property("Name")] (found before the UIBinding namespace and UnityEngine.PropertyAttribute).
    public class UIBindingAttribute : Attribute { public readonly string Name; public UIBindingAttribute(string name = null) { Name = name; } }
    public class PropertyAttribute : Attribute { public readonly string Name; public PropertyAttribute(string name = null) { Name = name; } }

    // Value kinds named by [BindProperty(typeof(...))].
    public sealed class UI_String { }
    public sealed class UI_Bool { }
    public sealed class UI_Int { }
}

namespace Dravinix
{
    public class LogicCallAttribute : Attribute { public readonly string Name; public LogicCallAttribute(string name) { Name = name; } }
}
