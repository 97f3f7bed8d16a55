// The game's own resource ids that cannot be made up with diamonds (PurchaseWorkflow).
namespace Dravinix
{
    public static class DConstant
    {
        public const string R_ARMedal = "ARMedal";
        public const string R_ARKeel = "ARKeel";
        public const string R_ChallengeCoin = "ChallengeCoin";
        public const string R_HonorCoin = "HonorCoin";
    }
}
