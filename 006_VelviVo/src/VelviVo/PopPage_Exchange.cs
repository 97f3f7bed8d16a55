/*
 * Confirmation popup for converting one part type into another. OnBringIn reads the title, tips,
 * callback, both resource ids and both amounts from the page parameters, using null or 0 for any
 * that are missing. Each side's icon and scale come from its resource id. The exchange button runs
 * the stored callback and then closes the popup; the popup sends no request itself.
 */
using System;
using Dravinix;

namespace VelviVo
{
    public class PopPage_Exchange : AbstractPage {
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        readonly UIBinding.Property<string> _privateTipsProperty = new UIBinding.Property<string>();
        public string Tips
        {
            get => _privateTipsProperty.GetValue();
            set => _privateTipsProperty.SetValue(value);
        }

        readonly UIBinding.Property<string> _privateOriginIconProperty = new UIBinding.Property<string>();
        public string OriginIcon
        {
            get => _privateOriginIconProperty.GetValue();
            set => _privateOriginIconProperty.SetValue(value);
        }

        readonly UIBinding.IntProperty _privateOriginValueProperty = new UIBinding.IntProperty();
        public int OriginValue
        {
            get => _privateOriginValueProperty.GetValue();
            set => _privateOriginValueProperty.SetValue(value);
        }

        readonly UIBinding.Property<string> _privateConvertIconProperty = new UIBinding.Property<string>();
        public string ConvertIcon
        {
            get => _privateConvertIconProperty.GetValue();
            set => _privateConvertIconProperty.SetValue(value);
        }

        readonly UIBinding.IntProperty _privateConvertValueProperty = new UIBinding.IntProperty();
        public int ConvertValue
        {
            get => _privateConvertValueProperty.GetValue();
            set => _privateConvertValueProperty.SetValue(value);
        }

        readonly UIBinding.Vector3Property _privateOriginScaleProperty = new UIBinding.Vector3Property();
        public UnityEngine.Vector3 OriginScale
        {
            get => _privateOriginScaleProperty.GetValue();
            set => _privateOriginScaleProperty.SetValue(value);
        }

        readonly UIBinding.Vector3Property _privateConvertScaleProperty = new UIBinding.Vector3Property();
        public UnityEngine.Vector3 ConvertScale
        {
            get => _privateConvertScaleProperty.GetValue();
            set => _privateConvertScaleProperty.SetValue(value);
        }

        /// <summary>
        /// This callback is replaced on every bring-in; when it is null, tapping exchange only
        /// closes the popup.
        /// </summary>
        private Action _action;

        public override void OnCreate() {
        }

        public override void OnBringIn() {
            Title = LocalizeUtils.ToTitleUpper(Param.TryPopGet("title", (string)null));
            Tips = Param.TryPopGet("tips", (string)null);
            _action = Param.TryPopGet("action", (Action)null);

            string fromResId = Param.TryPopGet("fromResId", (string)null);
            string toResId = Param.TryPopGet("toResId", (string)null);

            // Icon and scale come from the same resource id, so each side's sprite and its size
            // stay matched.
            OriginIcon = UIDataUtils.GetCostSprite(fromResId);
            OriginValue = Param.TryPopGet("originValue", 0);
            OriginScale = UIDataUtils.GetCostSpriteScale(fromResId);

            ConvertIcon = UIDataUtils.GetCostSprite(toResId);
            ConvertValue = Param.TryPopGet("convertValue", 0);
            ConvertScale = UIDataUtils.GetCostSpriteScale(toResId);
        }

        public void OnTapExchange() {
            // The callback runs before the popup closes; in the PartsItem flow it rechecks
            // convertibility and sends the request.
            _action?.Invoke();
            OnTapClose();
        }
    }
}
