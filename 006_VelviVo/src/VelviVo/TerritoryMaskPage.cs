/*
 * Page whose create and bring-in overrides are empty and skip the base calls.
 */
namespace VelviVo
{
    public class TerritoryMaskPage : AbstractPage
    {
        public override void OnCreate()
        { 
        }

        public override void OnBringIn()
        { 
        }
    }
}
