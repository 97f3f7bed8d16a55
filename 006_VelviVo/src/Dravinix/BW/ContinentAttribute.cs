// Marks which game continent (regional build) an activity page or model belongs to; carried, not read.
using System;

namespace Dravinix.BW
{
    public enum GameContinent
    {
        Prefeture,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContinentAttribute : Attribute
    {
        public GameContinent Continent { get; }

        public ContinentAttribute(GameContinent continent) { Continent = continent; }
    }
}
