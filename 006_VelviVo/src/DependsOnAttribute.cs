// Marks a view property as computed from other properties (by name), so it is refreshed when they change.
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = true)]
public class DependsOnAttribute : Attribute
{
    public string[] Names { get; }

    public DependsOnAttribute(params string[] names) { Names = names; }
}
