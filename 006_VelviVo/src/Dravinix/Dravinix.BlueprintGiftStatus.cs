namespace Dravinix
{
    public enum BlueprintGiftStatus
    {
        /// <summary>
        /// CanBuy is 0, the default of an unset gift.
        /// </summary>
        CanBuy,
        Purchased,
        // Named by the game's files; not listed above.
        NotPurchased = 2,
    }
}
