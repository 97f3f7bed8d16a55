/*
 * Backs one bound image cell. SetUp stores the image, a group id and a finished flag, and a tap
 * opens the group detail popup for that id unless the cell is marked finished.
 */
using Dravinix;

namespace VelviVo
{
    public class ImageItem : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string> _privateImageProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateIsFinishProperty = new UIBinding.Property<bool>();

        [MonoBindingAttribute]
        public string Image
        {
            get { return _privateImageProperty.GetValue(); }
            set { _privateImageProperty.SetValue(value); }
        }

        private string _groupId;

        [MonoBindingAttribute]
        public bool IsFinish
        {
            get { return _privateIsFinishProperty.GetValue(); }
            set { _privateIsFinishProperty.SetValue(value); }
        }
        /// <summary>
        /// Finished cells ignore the tap. Otherwise the group id saved by SetUp is passed to the
        /// popup under the key "groupId", so SetUp must run before any tap.
        /// </summary>
        public void OnTapImage()
        {
            if (IsFinish) return;
            PageMgr.ShowPopPage("PopPage_TBGroupDetail", PageParam.Hash("groupId", _groupId));
        }

        public void SetUp(string img, string groupId, bool isFinish)
        {
            Image = img;
            _groupId = groupId;
            IsFinish = isFinish;
        }
    }
}
