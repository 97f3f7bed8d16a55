// The game's own alias styles, in PageHepler.GetAliasType's bits (1 VIP, 2 paid season-pass privilege, "SMT"); ONLY_PAY is the paid style alone.
namespace VelviVo
{
    public static class PayVariantSelector
    {
        public enum AliasType
        {
            ONLY_PAY = 2,
        }
    }
}
