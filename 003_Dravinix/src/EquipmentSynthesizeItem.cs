/*
 * Config record for one equipment entry with its resource costs and a sustain value. Each ResCost
 * field is initialized with its own ResHelper.CreateEmptyRes() call rather than left at the
 * default.
 */
namespace Dravinix
{
    public class EquipmentSynthesizeItem
    {
        public string equipment;
        public ResCost price = ResHelper.CreateEmptyRes();
        public ResCost reclaim = ResHelper.CreateEmptyRes();
        public ResCost install = ResHelper.CreateEmptyRes();
        public ResCost uninstall = ResHelper.CreateEmptyRes();
        public ResCost strengthen = ResHelper.CreateEmptyRes();
        public int sustain;

        public override string ToString()
        {
            return
                $"[EquipmentSynthesizeItem: equipment={equipment}, price={price}, reclaim={reclaim}, install={install}, uninstall={uninstall}, strengthen={strengthen}, sustain={sustain}]";
        }
    }
}
