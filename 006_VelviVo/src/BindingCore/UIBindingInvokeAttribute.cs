// The game's UI binding framework: marks a method a view may invoke (own code; a marker only).
using System;

namespace BindingCore.CodeGeneratorAttribute
{
    public class UIBindingInvokeAttribute : Attribute { }
}
