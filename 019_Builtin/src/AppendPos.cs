// The game's own choice of where LanguageManager adds a space or colon to a localized text (own code written from its users).
public enum AppendPos
{
    Front,
    Rear,
    Both,
    // Other names the callers use for Rear (all put the colon between a label and the value that follows).
    After = Rear, AfterColon = Rear, End = Rear, Prev = Rear, Right = Rear, RIGHT = Rear, Back = Rear, Suffix = Rear, Tail = Rear, after = Rear, b = Rear, InsteadOfValue = Rear,
}
