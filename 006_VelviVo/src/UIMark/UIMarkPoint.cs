namespace UIMark
{
    // 图案类型
    public enum MarkStatus : byte
    {
        /// <summary>
        /// Each status is a separate bit, so values can be tested with masks; new members should
        /// take an unused power of two.
        /// </summary>
        Default = 0x8,
        Green = 0x10,
        Tiny = 0x20
    }

    public enum MarkType : byte
    {
        /// <summary>
        /// Auto is zero and the other types are single bits, so a zero value means no explicit type
        /// was chosen.
        /// </summary>
        Auto = 0b_000,
        Point = 0b_001,
        PointNum = 0b_010,
        Custom = 0b_100,
        // Named by the game's files; not listed above.
        Default = 0,
    }
}
