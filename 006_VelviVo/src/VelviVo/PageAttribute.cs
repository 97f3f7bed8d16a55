// Marks a page class with its page id (UID), as MainPage is tagged (own code from the callers).
using System;

namespace VelviVo
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PageAttribute : Attribute
    {
        public string UID;
    }
}
