/*
 * Defines an empty marker attribute that can only be placed on properties.
 */
using System;

[AttributeUsage(AttributeTargets.Property)]
public class InjectablePropertyAttribute : Attribute
{
}
