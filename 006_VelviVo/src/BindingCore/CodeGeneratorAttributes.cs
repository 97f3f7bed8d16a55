// The game's UI binding framework: code-generator marker attributes (own code; they carry their arguments only).
using System;

namespace BindingCore.CodeGeneratorAttribute
{
    public class UIBindingInvokeAttribute : Attribute { }

    // Marks a member that views bind to; also reachable as UIBinding.UIProperty.
    public class UIPropertyAttribute : Attribute { public readonly string Name; public UIPropertyAttribute(string name = null) { Name = name; } }
}

// The parts only import these namespaces.
namespace BindingCore { internal static class NamespaceMarker { } }
namespace BindingCore.BindingSystem { internal static class NamespaceMarker { } }
