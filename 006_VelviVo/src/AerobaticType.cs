// The player's aerobatic manoeuvres (own code from the callers; AIAerobaticType is the AI's separate set).
/// <summary>
/// Four manoeuvres; the other names are the spellings the callers use for them: the climb-out
/// (half loop, unlocked in the tutorial once the rolls are done), the flip-flop (back roll) and
/// the horizontal rolls to the left and right.
/// </summary>
public enum AerobaticType
{
    None = 0,
    Climbout = 1, CLIMBOUT = Climbout, TYPE_CLIMBOUT = Climbout, Loop = Climbout, RollComplete = Climbout,
    Flipflop = 2, FlipFlop = Flipflop, FLIP_FLOP = Flipflop, TYPE_BACKROLL = Flipflop, LightningHit = Flipflop,
    Horizon_Left = 3, LEFT_HORI_ROLL = Horizon_Left, TYPE_HORIROLL = Horizon_Left, LeftRoll = Horizon_Left, HORIZONTAL_ROLL = Horizon_Left,
    Horizon_Right = 4, RIGHT_HORI_ROLL = Horizon_Right, TYPE_HORIROLL_RIGHT = Horizon_Right, RightRoll = Horizon_Right, TILE_ROLL = Horizon_Right,
}
