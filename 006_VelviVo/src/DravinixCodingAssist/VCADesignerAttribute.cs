// Layout data (JSON) left on a page class by the original's UI design assistant; carried, not read.
using System;

namespace DravinixCodingAssist
{
    [AttributeUsage(AttributeTargets.Class)]
    public class VCADesignerAttribute : Attribute
    {
        public string Data { get; }

        public VCADesignerAttribute(string data) { Data = data; }
    }
}
