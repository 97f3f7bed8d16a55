/*
 * Represents one dot in the main-page scroll tip, pairing a ScrollTipMode with the cached model it
 * shows. The owning widget sets the mode through Init, assigns Model, and calls RefreshModel after
 * the dot is selected.
 */
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public class MainTipDotItem: ItemContext
    {
        public bool IsSelected
        {
            get => _privateIsSelectedProperty.GetValue();
            set => _privateIsSelectedProperty.SetValue(value);
        }

        public MainPage_ScrollTip_Model Model
        {
            get => _model;
            // Replacing the model with a different one deactivates the old model, so a reused dot
            // never leaves a stale model visible.
            set
            {
                if (_model != null && _model != value)
                {
                    _model.gameObject.SetActive(false);
                }

                _model = value;
            }
        }

        public ScrollTipMode Mode { get; private set; }

        private MainPage_ScrollTip_Model _model = null;
        private readonly BoolProperty _privateIsSelectedProperty = new BoolProperty();

        public void Init(ScrollTipMode mode)
        {
            this.Mode = mode;
        }

        public void RefreshModel()
        {
            Model.Refresh(Mode);
        }
    }
}
