// The game's own task ids of the offline battle statistics (own code written from its users).
public enum BattleEventType
{
    ATTACK = 1,
    SEEK_OUT_AND_DESTROY = 2,
}
