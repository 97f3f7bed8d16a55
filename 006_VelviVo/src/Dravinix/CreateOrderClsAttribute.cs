// Creation order of a profile class (lower first) and the pass it is created in.
using System;

namespace Dravinix
{
    public enum CreateTiming
    {
        Normal,
        Before,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateOrderClsAttribute : Attribute
    {
        public int Order { get; }
        public CreateTiming CreateTiming { get; set; } = CreateTiming.Normal;

        public CreateOrderClsAttribute(int order) { Order = order; }
    }
}
