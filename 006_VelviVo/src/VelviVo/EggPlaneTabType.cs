// The game's own tab ids of EggPlanePage's "index" parameter; tab 2 (draw) is where blueprints for the plane are earned.
namespace VelviVo
{
    public enum EggPlaneTabType
    {
        Upgrade = 2,
    }
}
