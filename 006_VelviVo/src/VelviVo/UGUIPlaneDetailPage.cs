/*
 * Builds the plane detail screen for the current plane, falling back to the configured basic plane
 * when none is selected. Refresh sets up a PlaneAttrCalc from the player's ownership, tech,
 * equipment and level, then fills the bound text properties. It also rebuilds two item
 * collections: MainAttr, which shows percentage changes against configured basic values, and
 * DetailAttr, which a coroutine fills one row per frame with a fixed list of absolute values.
 * Items in both collections are reused by index, and surplus items are trimmed afterwards. Once
 * the detail list is done, the scroll content height is resized to fit its children.
 */
using System.Collections;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class UGUIPlaneDetailPage : MonoBehaviourContext
    {
        private string planeCode;
        /// <summary>
        /// Spec attribute values for the plane, including zero entries. RefreshMainAttr uses them
        /// only to choose which attributes to show; the displayed numbers come from attrCalc.
        /// </summary>
        private IDictionary<PlaneAttrType, float> _attrVal;
        /// <summary>
        /// Its content is resized by ResetContentSize after the detail list is built; when left
        /// unset, no resizing happens.
        /// </summary>
        public ScrollRect scroll;

        /// <summary>
        /// Replaced on each Refresh and read by both attribute builders, including the detail
        /// coroutine over later frames.
        /// </summary>
        private PlaneAttrCalc attrCalc;

        public RootModelView _view = null;

        // PlaneName

        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        public string PlaneName
        {
            get { return this._privatePlaneNameProperty.GetValue(); }
            set { this._privatePlaneNameProperty.SetValue(value); }
        }

        // Class

        private readonly Property<string> _privateClassProperty = new Property<string>();
        public string Class
        {
            get { return this._privateClassProperty.GetValue(); }
            set { this._privateClassProperty.SetValue(value); }
        }

        // Type

        private readonly Property<string> _privateTypeProperty = new Property<string>();
        public string Type
        {
            get { return this._privateTypeProperty.GetValue(); }
            set { this._privateTypeProperty.SetValue(value); }
        }

        // TypeIcon

        private readonly Property<string> _privateTypeIconProperty = new Property<string>();
        public string TypeIcon
        {
            get { return this._privateTypeIconProperty.GetValue(); }
            set { this._privateTypeIconProperty.SetValue(value); }
        }

        // Level

        private readonly Property<string> _privateLevelProperty = new Property<string>();
        public string Level
        {
            get { return this._privateLevelProperty.GetValue(); }
            set { this._privateLevelProperty.SetValue(value); }
        }

        // TechProgress

        private readonly Property<string> _privateTechProgressProperty = new Property<string>();
        public string TechProgress
        {
            get { return this._privateTechProgressProperty.GetValue(); }
            set { this._privateTechProgressProperty.SetValue(value); }
        }

        // MainAttr

        private readonly Collection<PlaneAttrModel> _privateMainAttr = new Collection<PlaneAttrModel>();
        public Collection<PlaneAttrModel> MainAttr
        {
            get { return this._privateMainAttr; }
        }

        // DetailAttr

        private readonly Collection<PlaneAttrModel> _privateDetailAttr = new Collection<PlaneAttrModel>();
        public Collection<PlaneAttrModel> DetailAttr
        {
            get { return this._privateDetailAttr; }
        }

        /// <summary>
        /// Lazily fetches RootModelView from this GameObject unless one is already assigned to
        /// _view, and logs an error when neither exists.
        /// </summary>
        protected RootModelView View
        {
            get
            {
                if (this._view == null)
                {
                    this._view = GetComponent<RootModelView>();
                    if (this._view == null)
                    {
                        Debug.LogError("RootModelView not exit");
                    }
                }
                return this._view;
            }
        }

        /// <summary>
        /// Passes this page to the view as its context; skipped when no view is found.
        /// </summary>
        protected virtual void Awake()
        {
            if (this.View != null)
            {
                this.View.SetContext(this);
            }
        }

        /// <summary>
        /// The calculator must be fully configured before anything reads it. StartCoroutine runs
        /// RefreshDetailAttr up to its first yield straight away, so only the first detail row is
        /// filled before RefreshMainAttr runs synchronously. The remaining detail rows arrive over
        /// the following frames.
        /// </summary>
        public void Refresh()
        {
            // 飞机代码
            planeCode = Han.Inst.CurrentPlaneCode;
            if (string.IsNullOrEmpty(planeCode))
            {
                planeCode = CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlane();
            }

            // 开始计算
            attrCalc = new PlaneAttrCalc();
            attrCalc.SetPlane(planeCode);
            // An unowned plane is previewed with no tech, no equipment and level 1, so its
            // computed values reflect the plane alone.
            if (!ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode))
            {
                attrCalc.SetTech(null);
                attrCalc.SetEquipment(null, null);
                attrCalc.SetPlaneLevel(1);
            }
            else
            {
                attrCalc.SetTech(ProfileMgr.TechProfile.GetTechRecordDic(planeCode));
                attrCalc.SetEquipment(
                    ProfileMgr.EquipProfile.GetAllActiveEquipments(planeCode),
                    ProfileMgr.EquipProfile.GetAllStrengthenEquipments(planeCode)
                    );
                attrCalc.SetPlaneLevel(ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode));
            }

            // 飞机名字
            PlaneName = LocalizeUtils.GetPlaneName(planeCode);

            // 类型
            PlaneEtcInfo info = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            PlaneNature nature = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(planeCode);
            // Category is shown through ToString, while the nature goes through LocalizeUtils.
            Class = UIDataUtils.GetPlaneDetailRichText(LanguageManager.GetValue("Class"), info.Category.ToString());
            Type = UIDataUtils.GetPlaneDetailRichText(LanguageManager.GetValue("Type"), LocalizeUtils.GetPlaneNature(nature));

            // TypeIcon
            TypeIcon = UIDataUtils.GetPlaneNatureIcon(nature);

            // 等级
            Level = UIDataUtils.GetPlaneDetailRichText(LanguageManager.GetValue("PlaneLevel2"), ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode).ToString());

            // 升级科技
            float t = ProfileMgr.TechProfile.CaclTechProgress(planeCode);
            // Progress is a fraction turned into a whole percent; for example, 0.456 becomes
            // "46%".
            TechProgress = UIDataUtils.GetPlaneDetailRichText(LanguageManager.GetValue("TechUpgrade2"), (t * 100).ToString("F0") + "%");

            // 获取主要属性
            _attrVal = CfgDataCollection.GetPlaneSpecAttrCfgData().GetSpecAttr(planeCode); //含有 0 值属性

            //  详细属性计算
            StartCoroutine(RefreshDetailAttr());

            ///重新计算主要属性MainAttr
            RefreshMainAttr();
        }

        /// <summary>
        /// Only attributes present in _attrVal are considered, in that dictionary's enumeration
        /// order, and each shown attribute takes the next MainAttr slot.
        /// </summary>
        private void RefreshMainAttr()
        {
            // ATTACK and HP always enter the check, even with a spec value of 0, but are skipped
            // when the computed value still equals the basic one.
            List<PlaneAttrType> fixedAttrType = new List<PlaneAttrType>{
                PlaneAttrType.ATTACK,
                PlaneAttrType.HP,
            };
            // These types show the absolute difference times 100 rather than a change relative to
            // the basic value.
            List<PlaneAttrType> displayPercentWAN = new List<PlaneAttrType>{
                PlaneAttrType.ACT,
                PlaneAttrType.WPM_AM_HIT_COUNT,
                PlaneAttrType.WPM_FP_REQ_COST_ELECTRONIC,
                PlaneAttrType.WPM_FP_REQ_COST_GRAVITY,
                PlaneAttrType.WPM_AM_EFFICIENCY,
                PlaneAttrType.WPM_AP_EFFICIENCY,
            };
            int mainAttr_index = 0;
            foreach (KeyValuePair<PlaneAttrType, float> kvp in _attrVal)
            {
                PlaneAttrType type = kvp.Key;
                bool isFixed = fixedAttrType.Contains(type);
                if ((kvp.Value > 0) || isFixed)
                {
                    float basicVal = CfgDataCollection.GetPlaneBasicAttrCfgData().GetBasicAttr(type);
                    float val = attrCalc.GetAttr(type);
                    // A tolerance of 0.0001 treats float noise as no change, so an unmodified
                    // ATTACK or HP takes no slot.
                    if (isFixed && Mathf.Abs(basicVal - val) < 0.0001f)
                    {
                        continue;
                    }

                    PlaneAttrModel item = UIBindingHelper.GetItem(mainAttr_index, MainAttr);
                    item.Icon = UIDataUtils.GetPlaneAttrIcon(type);
                    string iconName = LocalizeUtils.GetPlaneAttrName(type);
                    if (isFixed)
                    {
                        // Relative change: a basic value of 200 and a computed value of 250 give
                        // (250 - 200) / 200 * 100 = 25%.
                        item.Value = UIDataUtils.GetPlaneDetailRichText(iconName, UIDataUtils.FormatFloat((val - basicVal) / basicVal * 100) + "%");
                    }
                    else if (displayPercentWAN.Contains(type))
                    {
                        // Absolute change in percentage points: a basic value of 0.1 and a
                        // computed value of 0.25 give (0.25 - 0.1) * 100 = 15%.
                        item.Value = UIDataUtils.GetPlaneDetailRichText(iconName, UIDataUtils.FormatFloat((val - basicVal) * 100) + "%");
                    }
                    else
                    {
                        item.Value = UIDataUtils.GetPlaneDetailRichText(iconName, UIDataUtils.FormatFloat((val - basicVal) / basicVal * 100) + "%");
                    }
                    item.Visible = true;

                    mainAttr_index += 1;
                }
            }
            // Given the number of slots filled in this pass, so that items left over from an
            // earlier refresh with more attributes are dropped.
            PageHepler.RemoveMoreoutItem(mainAttr_index, MainAttr);
        }

        private IEnumerator RefreshDetailAttr()
        {
            // Display order of the detail list. Each BLANK entry takes a slot that is hidden and
            // acts as a spacer between groups, including the last slot.
            PlaneAttrType[] paramTypes = new PlaneAttrType[]{
                // 威力基础值
                PlaneAttrType.HP,
                PlaneAttrType.ATTACK,
                PlaneAttrType.WPM_AD_1,
                PlaneAttrType.WPM_AD_2,
                PlaneAttrType.WPM_AD_3,
                PlaneAttrType.DEF,
                PlaneAttrType.WPM_AP_PROB_ATK_AIR_TO_FIGHTER_UD,
                PlaneAttrType.BLANK,    // 空行
                PlaneAttrType.WPM_AM_PROB_AIR_LAUNCH,
                PlaneAttrType.WPM_AM_PROB_NAV_LAUNCH,
                PlaneAttrType.WPM_AM_SCANDIST,
                PlaneAttrType.WPM_AM_SCANANGLE,
                PlaneAttrType.WPM_AM_ESC_PROB_ON_FIGHTER,
                PlaneAttrType.BLANK,    // 空行
                PlaneAttrType.WPM_AP_SHIELD_COUNT,
                PlaneAttrType.WPM_AP_SHIELD_PROB,
                PlaneAttrType.WPM_AP_DEF_PROB,
                PlaneAttrType.WPM_AP_DEF_PROB_BROK,
                PlaneAttrType.WPM_AP_DEF_BONUS_ON_FIGHTER,
                PlaneAttrType.BLANK,    // 空行
                PlaneAttrType.ACT,
                PlaneAttrType.WPM_FP_COUNT,
                PlaneAttrType.WPM_FP_REQ_COST_MISSLE,
                PlaneAttrType.WPM_FP_REQ_COST_ELECTRONIC,
                PlaneAttrType.WPM_FP_REQ_COST_GRAVITY,
                PlaneAttrType.BLANK,    // 空行
                PlaneAttrType.WPM_AM_HIT_COUNT,
                PlaneAttrType.WPM_AM_EFFICIENCY,
                PlaneAttrType.WPM_AP_EFFICIENCY,
                PlaneAttrType.BLANK,    // 空行
            };

            int detailAttr_index = 0;
            for (int i = 0; i < paramTypes.Length; i++)
            {
                if (paramTypes[i] == PlaneAttrType.BLANK)   //空行
                {
                    UIBindingHelper.GetItem(detailAttr_index, DetailAttr).Visible = false;
                }
                else
                {
                    PlaneAttrType type = paramTypes[i];
                    PlaneAttrModel item = UIBindingHelper.GetItem(detailAttr_index, DetailAttr);
                    item.Icon = UIDataUtils.GetPlaneAttrIcon(type);
                    // Unlike the main list, these rows show absolute computed values formatted
                    // with FormatFloat2.
                    item.Value = UIDataUtils.GetPlaneDetailRichText(LocalizeUtils.GetPlaneAttrName(type), UIDataUtils.FormatFloat2(attrCalc.GetAttr(type)));
                    item.Visible = true;
                }
                // The index advances for blank rows too, so slots line up one-to-one with
                // paramTypes.
                detailAttr_index += 1;
                // One row per frame, so the 30 entries take 30 frames before trimming starts.
                yield return null;
            }
            //监视详细属性，去除超出项
            yield return null;
            PageHepler.RemoveMoreoutItem(detailAttr_index, DetailAttr);
            yield return null;
            // Runs a frame after the trim, once the list is complete.
            ResetContentSize();
        }

        /// <summary>
        /// Sets the content height to the sum of its direct children's heights and keeps the
        /// current width. Every child transform is counted, active or not, and no spacing or
        /// padding is added.
        /// </summary>
        void ResetContentSize()
        {
            //there is a ScrollRect component
            if (scroll != null)
            {
                RectTransform rect = scroll.content;
                Vector2 oldSD = rect.rect.size;
                float newSize_y = 0;
                foreach (RectTransform child in rect)
                {
                    newSize_y += child.rect.size.y;
                }
                oldSD.y = newSize_y;
                rect.sizeDelta = oldSD;
            }
        }
    }

}
