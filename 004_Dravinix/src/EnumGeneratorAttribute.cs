// Marks for the enum helper generator of the original build (its output, the *Extensions classes, is in the parts); carried, not read.
using System;

[AttributeUsage(AttributeTargets.All)]
public class EnumGeneratorAttribute : Attribute
{
}

/// <summary>The display text of an enum member.</summary>
[AttributeUsage(AttributeTargets.Field)]
public class DisplayAttribute : Attribute
{
    public string Name { get; }

    public DisplayAttribute(string name) { Name = name; }
}
