// The game's own force of a created unit (own code written from its users).
public enum ForceType
{
    None = 0,
}
