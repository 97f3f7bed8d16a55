/*
 * Page model for the equipment storage page, holding the bound collection of owned equipment
 * items.
 */
using UIBinding;
namespace VelviVo
{
    public class Equipment_StorageModel:AbstractModel
    {
        public Equipment_StorageModel(AbstractPage basePage) : base(basePage) { }

        [UIProperty]
        public UIBinding.Collection<OwnEquipItem> OwnEquipItemList { get; } = new UIBinding.Collection<OwnEquipItem>();
    }
}
