/*
 * Shows battle info for a map target using the strings passed as page params. While open, it
 * blocks map finger input, map control and the bubble manager's per-frame check. OnDismiss undoes
 * each of these only if its singleton still exists, so the block lasts exactly as long as the page
 * is shown.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class PopPage_MapBattleInfo : AbstractPage
    {
        [UIProperty(nameof(Title))]
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        [UIProperty(nameof(TargetText))]
        private readonly Property<string> _privateTargetTextProperty = new Property<string>();
        [UIProperty(nameof(BuildIcon))]
        private readonly Property<string> _privateBuildIconProperty = new Property<string>();
        [UIProperty(nameof(Icon))]
        private readonly Property<string> _privateIconProperty = new Property<string>();
        [UIProperty(nameof(Level))]
        private readonly Property<string> _privateLevelProperty = new Property<string>();
        [UIProperty(nameof(Tips))]
        private readonly Property<string> _privateTipsProperty = new Property<string>();
        [UIProperty(nameof(IconLocalPosition))]
        private readonly Vector3Property _privateIconLocalPositionProperty = new Vector3Property();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }

        public string TargetText
        {
            get { return _privateTargetTextProperty.GetValue(); }
            set { _privateTargetTextProperty.SetValue(value, false); }
        }

        public string BuildIcon
        {
            get { return _privateBuildIconProperty.GetValue(); }
            set { _privateBuildIconProperty.SetValue(value, false); }
        }

        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }

        public string Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value, false); }
        }

        public string Tips
        {
            get { return _privateTipsProperty.GetValue(); }
            set { _privateTipsProperty.SetValue(value, false); }
        }

        public Vector3 IconLocalPosition
        {
            get { return _privateIconLocalPositionProperty.GetValue(); }
            set { _privateIconLocalPositionProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
	        Title = Param.TryGet<string>("title").ToTitleUpper();
	        BuildIcon = Param.TryGet<string>("buildingIcon");
			this.Icon = Param.TryGet<string>("icon");
			this.TargetText = Param.TryGet<string>("targetStr");
			this.Level = Param.TryGet<string>("level");
			this.Tips = Param.TryGet<string>("tipStr");
			
			UGUIMapController.IgnoreFinger(true);
			MonoSingleton<UGUIMapController>.Inst.ForbiddenCtrl = true;
            // Boss icons are drawn 25 units higher; all others sit at the origin.
            if (this.Icon.StartsWith("Icon_Boss"))
            {
                this.IconLocalPosition = new Vector3(0f, 25f, 0f);
            }
            else
            {
				this.IconLocalPosition = Vector3.zero;
			}
			MonoSingletonAC<BubbleManager>.Inst.DisableCheckEveryFrame = true;
		}
		
		public override void OnDismiss(bool destroyed)
		{
			// Base dismissal runs first, before map input and bubble checks are restored.
			base.OnDismiss(destroyed);
			// The restore is skipped when the map controller no longer exists, so no missing
			// instance is accessed.
			if (MonoSingleton<UGUIMapController>.Exist())
			{
				UGUIMapController.IgnoreFinger(false);
				MonoSingleton<UGUIMapController>.Inst.ForbiddenCtrl = false;
			}
			if (MonoSingletonAC<BubbleManager>.Exist())
            {
                MonoSingletonAC<BubbleManager>.Inst.DisableCheckEveryFrame = false;
            }
		}
	}
}
