// An Image that can be hidden without disabling it (visible), so layout and scripts keep running while it draws nothing.
using UnityEngine.UI;

namespace UGUIExtend
{
    public class AdvancedImage : Image
    {
        private bool _visible = true;

        public bool visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                SetVerticesDirty();
            }
        }
    }
}
