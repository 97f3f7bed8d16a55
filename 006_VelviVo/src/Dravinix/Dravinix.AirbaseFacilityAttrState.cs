namespace Dravinix
{
    public enum AirbaseFacilityAttrState
    {
        /// <summary>
        /// None is 0, the default of an unset field.
        /// </summary>
        None, Buff, Add, Name
    }
}
