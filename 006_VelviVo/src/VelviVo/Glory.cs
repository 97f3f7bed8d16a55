/*
 * Holds a position vector and a receive flag as binding data for one UI item; each public property
 * reads and writes its own private readonly binding property object, created with the instance.
 */
namespace VelviVo
{
    public class Glory : UIBinding.ItemContext
    {
        public UnityEngine.Vector3 Pos
        {
            get { return _privatePosProperty.GetValue(); }
            set { _privatePosProperty.SetValue(value, false); }
        }

        public bool CanReceive
        {
            get { return _privateCanReceiveProperty.GetValue(); }
            set { _privateCanReceiveProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Vector3Property _privatePosProperty = new UIBinding.Vector3Property();
        private readonly UIBinding.BoolProperty _privateCanReceiveProperty = new UIBinding.BoolProperty();
    }
}
