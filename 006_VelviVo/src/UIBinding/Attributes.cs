// The game's UI binding framework: marker attributes the pages put on their bindable members (own code; they carry their arguments only).
using System;

namespace UIBinding
{
    /// <summary>
    /// The only one here that passes its argument on. A null name goes to the base unchanged.
    /// </summary>
    public class UIPropertyAttribute : BindingCore.CodeGeneratorAttribute.UIPropertyAttribute { public UIPropertyAttribute(string name = null) : base(name) { } }
    /// <summary>
    /// Pure markers with no data: only their presence counts.
    /// </summary>
    public class AutoBindingAttribute : Attribute { }
    public class FieldBindingAttribute : Attribute { }
    public class CollectionBindingAttribute : Attribute { }
    public class BindableAttribute : Attribute { }
    public class AutoMappingAttribute : Attribute { }
    public class InvokeAttribute : Attribute { }
    public class ShowEventAttribute : Attribute { }
    public class UIBindingNameAttribute : Attribute { public readonly string Name; public UIBindingNameAttribute(string name) { Name = name; } }
    public class FieldAttribute : Attribute { public readonly string Name; public FieldAttribute(string name) { Name = name; } }
    public class CollectionAttribute : Attribute { public readonly string Name; public CollectionAttribute(string name) { Name = name; } }
    public class BoolPropertyAttribute : Attribute { public readonly string Name; public BoolPropertyAttribute(string name) { Name = name; } }
    public class BindClassAttribute : Attribute { public readonly string Name; public BindClassAttribute(string name) { Name = name; } }
    public class HideAttrAttribute : Attribute { public readonly string Name; public HideAttrAttribute(string name) { Name = name; } }
    public class ItemClassForListAttribute : Attribute { public readonly string Path; public ItemClassForListAttribute(string path) { Path = path; } }
    public class UpdateHookAttribute : Attribute { public readonly HookType Hook; public UpdateHookAttribute(HookType hook) { Hook = hook; } }

    public class BindingAttribute : Attribute
    {
        public readonly string Model, Name;
        public BindingAttribute(string model, string name) { Model = model; Name = name; }
    }

    public class ViewPropertyAttribute : Attribute
    {
        public readonly string Name; public readonly BindingMode Mode;
        /// <summary>
        /// Mode is TwoWay when omitted.
        /// </summary>
        public ViewPropertyAttribute(string name, BindingMode mode = BindingMode.TwoWay) { Name = name; Mode = mode; }
    }

    public class AutoBindAttribute : Attribute
    {
        public readonly string Path, Extra; public readonly BindingComponent Component;
        /// <summary>
        /// Extra is null when omitted.
        /// </summary>
        public AutoBindAttribute(string path, BindingComponent component, string extra = null) { Path = path; Component = component; Extra = extra; }
    }

    /// <summary>
    /// Only this one may repeat on a member. Those deriving directly from Attribute take the
    /// default usage of once per target.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class LabelnameAttribute : Attribute
    {
        public readonly string Label, Suffix;
        public LabelnameAttribute(string label, string suffix = null) { Label = label; Suffix = suffix; }
    }
}
