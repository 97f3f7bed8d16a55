/*
 * Storage list equipment item that adds a bound selection flag, used in batch recycling.
 */
using UIBinding;

namespace VelviVo
{
    public class OwnEquipItem : EquipItem
    {
        //选中
        [UIProperty]
        public bool IsSelect { get => this._privateIsSelectProperty.GetValue(); set => this._privateIsSelectProperty.SetValue(value); }
        private readonly BoolProperty _privateIsSelectProperty = new BoolProperty();
    }
}
