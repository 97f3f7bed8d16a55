// The game's own slots of the HUD fight status (own code written from its users).
namespace GameController
{
    public enum FightStatus
    {
        StageProgress = 0,
    }
}
