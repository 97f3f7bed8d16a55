// Code-generation mark for the hot-fix wrapper generator of the original build; carried, not read.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class GenerateHotfixWrapperAttribute : Attribute
    {
    }
}
