/*
 * Shows the success tip after blueprints for a plane are gained. OnBringIn reads the plane code
 * and the previous blueprint count from the page parameters. It fills the bound properties and
 * works out the upgrade cost for the plane's current level. RefreshBpData then sets the progress
 * text, the bar colours and the tip line, and PlayTween animates the progress bar from the old
 * ratio to the new one while the icon jumps, fades and scales at the same time. The fields
 * oldBpAmt, curBp and needBp are shared by these steps, so they must be filled before PlayTween
 * runs.
 */
using DG.Tweening;
using TMPro;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
    // Logic class for Page TipPage_ExchangeBpSuccess of Type AbstractPage.
    public class TipPage_ExchangeBpSuccess : AbstractPage
    {
        // Fields for properties
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateNumProperty = new Property<string>();
        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        private readonly Property<string> _privateBpNameProperty = new Property<string>();
        private readonly ColorProperty _privateNameColorProperty = new ColorProperty();
        private readonly IntProperty _privateCostValueProperty = new IntProperty();
        private readonly Property<string> _privateCategorySpriteProperty = new Property<string>();
        private readonly Property<string> _privatePlaneLevelProperty = new Property<string>();
        /// <summary>
        /// Holds a 0–1 ratio for the blueprint bar; PlayTween sets its start value and tweens it
        /// through this property.
        /// </summary>
        private readonly FloatProperty _privateProgressSliderProperty = new FloatProperty();
        private readonly Property<string> _privateFillIconProperty = new Property<string>();
        /// <summary>
        /// Holds text in the form "owned/needed", written by RefreshBpData.
        /// </summary>
        private readonly Property<string> _privateUpgradeBlueprintProgressHintProperty = new Property<string>();
        private readonly Property<string> _privateHandleIconProperty = new Property<string>();
        /// <summary>
        /// RefreshBpData reads this to choose the tip text, so it must be set before that call.
        /// </summary>
        private readonly BoolProperty _privateIsOwnedProperty = new BoolProperty();
        private readonly Property<string> _privateBpTipsProperty = new Property<string>();
        
        // Properties
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }
        
        public string Num
        {
            get { return _privateNumProperty.GetValue(); }
            set { _privateNumProperty.SetValue(value); }
        }
        
        public string PlaneName
        {
            get { return _privatePlaneNameProperty.GetValue(); }
            set { _privatePlaneNameProperty.SetValue(value); }
        }
        
        public string BpName
        {
            get { return _privateBpNameProperty.GetValue(); }
            set { _privateBpNameProperty.SetValue(value); }
        }
        
        public Color NameColor
        {
            get { return _privateNameColorProperty.GetValue(); }
            set { _privateNameColorProperty.SetValue(value); }
        }
        
        public int CostValue
        {
            get { return _privateCostValueProperty.GetValue(); }
            set { _privateCostValueProperty.SetValue(value); }
        }
        
        public string CategorySprite
        {
            get { return _privateCategorySpriteProperty.GetValue(); }
            set { _privateCategorySpriteProperty.SetValue(value); }
        }
        
        public string PlaneLevel
        {
            get { return _privatePlaneLevelProperty.GetValue(); }
            set { _privatePlaneLevelProperty.SetValue(value); }
        }
        
        public float ProgressSlider
        {
            get { return _privateProgressSliderProperty.GetValue(); }
            set { _privateProgressSliderProperty.SetValue(value); }
        }
        
        public string FillIcon
        {
            get { return _privateFillIconProperty.GetValue(); }
            set { _privateFillIconProperty.SetValue(value); }
        }
        
        public string UpgradeBlueprintProgressHint
        {
            get { return _privateUpgradeBlueprintProgressHintProperty.GetValue(); }
            set { _privateUpgradeBlueprintProgressHintProperty.SetValue(value); }
        }
        
        public string HandleIcon
        {
            get { return _privateHandleIconProperty.GetValue(); }
            set { _privateHandleIconProperty.SetValue(value); }
        }
        
        public bool IsOwned
        {
            get { return _privateIsOwnedProperty.GetValue(); }
            set { _privateIsOwnedProperty.SetValue(value); }
        }
        
        public string BpTips
        {
            get { return _privateBpTipsProperty.GetValue(); }
            set { _privateBpTipsProperty.SetValue(value); }
        }
        
        // Fields
        public Image img;
        /// <summary>
        /// Blueprint count before the gain, as passed by the caller; it is 0 when the parameter is
        /// absent.
        /// </summary>
        private int oldBpAmt;
        /// <summary>
        /// Blueprints needed to upgrade from the plane's current level; it divides both ratios in
        /// PlayTween.
        /// </summary>
        private int needBp;
        /// <summary>
        /// Blueprints owned now, read from the profile; it is the bar's target and the source of
        /// the gained amount.
        /// </summary>
        private int curBp;

        /// <summary>
        /// Start and end anchored positions, duration and curve for the icon's jump.
        /// </summary>
        [Header("位置动画参数")]
        [SerializeField]
        public Vector2DOTweenData position = new Vector2DOTweenData();
        
        /// <summary>
        /// Height passed to DOJumpAnchorPos; the icon makes exactly one jump.
        /// </summary>
        [Header("跳跃高度")]
        public float jumpPower = 70;
        
        /// <summary>
        /// The start alpha is applied to img at once and then faded to the end value.
        /// </summary>
        [Header("Alpha参数")]
        [SerializeField]
        public FloatDoTweenData alpha = new FloatDoTweenData();
        
        /// <summary>
        /// Start and end scale, duration and curve for the icon's scale tween.
        /// </summary>
        [Header("Scale参数")]
        [SerializeField]
        public Vector3DOTweenData scale = new Vector3DOTweenData();

        /// <summary>
        /// Seconds the progress bar takes to move from the old ratio to the new one.
        /// </summary>
        [Header("蓝图进度条动画参数")] 
        public float bpDuration = 0.5f;
        
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // With no plane code the default is an empty string, and then nothing below runs: no
            // properties are filled and no tween plays.
            string planeCode = Param.TryPopGet("planeCode", string.Empty);
            oldBpAmt = Param.TryPopGet<int>("oldAmt");//先拆开蓝图界面传来的数据，如果没有则值为0
            //蓝图碎片增加数量(不能保障播动画时地面的蓝图碎片都是已经更新的值)
            if (!string.IsNullOrEmpty(planeCode))
            {
                //获取当前等级和升级所需蓝图碎片数量
                int currLevel = Dravinix.ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);
                // This is set before RefreshBpData because that method reads IsOwned.
                IsOwned = Dravinix.ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode);
                PlaneName = Dravinix.LocalizeUtils.ToTitleUpper(Dravinix.LocalizeUtils.GetPlaneShortName(planeCode));
                Dravinix.PlaneCategory planeCat = Dravinix.CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);
                CategorySprite = Dravinix.UIDataUtils.GetBlueprintCategoryIcon(planeCat);
                Icon = Dravinix.UIDataUtils.GetBlueprintPlaneTexturePath(planeCode);
                NameColor = Dravinix.UIDataUtils.GetPlaneClassTextColor(planeCat);

                curBp = Dravinix.ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeCode);
                // The label shows the gain, not the total. For example, curBp 12 and oldBpAmt 7
                // give "x5", and a missing oldAmt shows the whole count.
                Num = "x" + ((int)(curBp - oldBpAmt)).ToString();
                needBp = Dravinix.CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(planeCode, currLevel);
                // curBp is widened to float for the text and the comparisons.
                RefreshBpData(curBp);
                // This runs last, after oldBpAmt, curBp and needBp are all set, because the tween
                // ratios depend on them.
                PlayTween();
            }
        }
        
        private void RefreshBpData(float bpCnt) {
            // For example, 12 owned and 20 needed gives "12/20".
            UpgradeBlueprintProgressHint = $"{bpCnt.ToString() + "/" + needBp.ToString()}";
            // Blue sprites show while below the requirement; reaching or passing it switches both
            // the handle and the fill to green.
            if (bpCnt < needBp)
            {
                HandleIcon = "Arrow_Up_Blue"; //!!固定显示成蓝色
                FillIcon = "Progress_Bar_Blue";
            }
            else
            {
                HandleIcon = "Arrow_Up_Green";
                FillIcon = "Progress_Bar_Green";
            }

            // An unowned plane always shows the not-owned text, whatever the count. An owned plane
            // shows the upgrade text only once the requirement is met, and is otherwise blank.
            if (IsOwned)
            {
                if (bpCnt >= needBp)
                {
                    BpTips = LanguageManager.GetValue("CanUpgrade");
                }
                else
                {
                    BpTips = string.Empty;
                }
            }
            else
            {
                BpTips = LanguageManager.GetValue("NotOwnPlane");
            }
        }
        
        
        [InspectorButton]
        private void PlayTween()
        {
            // The bar tween is appended first and the icon tweens are joined to it, so all of them
            // start together.
            var sequence = DOTween.Sequence();
            // For example, oldBpAmt 7 and needBp 20 start the bar at 0.35, and it tweens to 12/20
            // = 0.6. Counts above the requirement clamp to 1.
            ProgressSlider = Mathf.Clamp01((float)oldBpAmt / needBp);
            sequence.Append(DOTween.To(() => this.ProgressSlider, x => this.ProgressSlider = x, Mathf.Clamp01((float)curBp / needBp),
                bpDuration));
            
            // With no image assigned, only the bar animates and no sound plays.
            if (img) {
                // Resetting position and alpha here makes every replay start from the same state.
                img.rectTransform.anchoredPosition = position.StartValue;
                var c = img.color;
                c.a = alpha.StartValue;
                img.color = c;
                sequence.Join(img.rectTransform.DOJumpAnchorPos(position.EndValue, jumpPower, 1, position.Duration).SetEase(position.AnimationCurve));
                sequence.Join(img.DOFade(alpha.EndValue, alpha.Duration).SetEase(alpha.AnimationCurve));
                // ChangeStartValue makes the scale begin at scale.StartValue instead of the
                // current scale.
                sequence.Join(img.rectTransform.DOScale(scale.EndValue, scale.Duration).ChangeStartValue(scale.StartValue).SetEase(scale.AnimationCurve));
                Dravinix.UnitsAudioHelper.PlayUIClip("BPout");
            }
        }
    }
}
