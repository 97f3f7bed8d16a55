/*
 * Shows every trait one plane can get, filtered by trait type through a left button list, with
 * value ranges per allowed quality and level tips per quality. OnCreate builds the
 * plane-independent rows once: the level tips and the left buttons, where row 0 is the All entry
 * and the other rows sit at the int value of each type. OnBringIn loads the plane's trait groups
 * into data, fills the quality header and the button counts, then selects the All button.
 * ClickButton turns the chosen button into Index, and RefershPlaneCharItem rebuilds the trait rows
 * from data, so data and the quality list must be loaded before any click.
 */
using Dravinix;
using System.Collections.Generic;
using System;
using DG.Tweening.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;

namespace VelviVo
{
    //战机角色预览item
    public class PlaneCharPreviewItem : UIBinding.ItemContext
    {
        readonly UIBinding.Property<string> _privateCharIconProperty = new UIBinding.Property<string>();
        public string CharIcon
        {
            get { return this._privateCharIconProperty.GetValue();}
            set { this._privateCharIconProperty.SetValue(value);}
        }
        readonly UIBinding.Property<string> _privateCharNameProperty = new UIBinding.Property<string>();
        public string CharName
        {
            get { return this._privateCharNameProperty.GetValue();}
            set { this._privateCharNameProperty.SetValue(value);}
        }
        readonly UIBinding.Property<string> _privateCharTypeProperty = new UIBinding.Property<string>();
        public string CharType
        {
            get { return this._privateCharTypeProperty.GetValue();}
            set { this._privateCharTypeProperty.SetValue(value);}
        }
        readonly UIBinding.Property<string> _privateCharAttrDesProperty = new UIBinding.Property<string>();
        public string CharAttrDes
        {
            get { return this._privateCharAttrDesProperty.GetValue();}
            set { this._privateCharAttrDesProperty.SetValue(value);}
        }
        /// <summary>
        /// Localized name of the trait's first attribute. Type02 stays empty unless the trait shows
        /// two attributes.
        /// </summary>
        readonly UIBinding.Property<string> _privateType01Property = new UIBinding.Property<string>();
        public string Type01
        {
            get { return this._privateType01Property.GetValue();}
            set { this._privateType01Property.SetValue(value);}
        }
        readonly UIBinding.Property<string> _privateType02Property = new UIBinding.Property<string>();
        public string Type02
        {
            get { return this._privateType02Property.GetValue();}
            set { this._privateType02Property.SetValue(value);}
        }
        /// <summary>
        /// One value row per quality the plane can get, in the same order as the page's
        /// CurPlaneCanGetPlaneCharQualitys, so column j of every trait row lines up with header j.
        /// </summary>
        readonly UIBinding.Collection<PlaneCharPreviewValueItem> _privateItemList = new UIBinding.Collection<PlaneCharPreviewValueItem>();
        public UIBinding.Collection<PlaneCharPreviewValueItem> ItemList
        {
            get { return this._privateItemList;}
        }
    }

    //战机角色属性数值item
    public class PlaneCharPreviewValueItem : UIBinding.ItemContext
    {
        /// <summary>
        /// Quality as an int, copied from entry j of the page's quality list rather than from the
        /// trait variant, so it is set even when the variant is missing.
        /// </summary>
        readonly UIBinding.IntProperty _privateQialityIntProperty = new UIBinding.IntProperty();
        public int QialityInt
        {
            get { return this._privateQialityIntProperty.GetValue();}
            set { this._privateQialityIntProperty.SetValue(value);}
        }
        /// <summary>
        /// Range text built from the variant's min and max values, each taken as an absolute value
        /// and multiplied by 100. For example, -0.25 and -0.5 give "25%~50%". It is empty when the
        /// trait group has no variant of this quality.
        /// </summary>
        readonly UIBinding.Property<string> _privateValue01Property = new UIBinding.Property<string>();
        public string Value01
        {
            get { return this._privateValue01Property.GetValue();}
            set { this._privateValue01Property.SetValue(value);}
        }
        readonly UIBinding.Property<string> _privateValue02Property = new UIBinding.Property<string>();
        public string Value02
        {
            get { return this._privateValue02Property.GetValue();}
            set { this._privateValue02Property.SetValue(value);}
        }
        /// <summary>
        /// True only for the last quality column, where j equals the quality count minus 1.
        /// </summary>
        readonly UIBinding.BoolProperty _privateUseIncompleteBgProperty = new UIBinding.BoolProperty();
        public bool UseIncompleteBg
        {
            get { return this._privateUseIncompleteBgProperty.GetValue();}
            set { this._privateUseIncompleteBgProperty.SetValue(value);}
        }
    }

    //战机左边导航栏button-item
    public class PlaneCharPreviewBtnItem : UIBinding.ItemContext
    {
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get { return this._privateTitleProperty.GetValue();}
            set { this._privateTitleProperty.SetValue(value);}
        }
        /// <summary>
        /// Number of trait groups of this button's type in data. Row 0 holds the total number of
        /// groups.
        /// </summary>
        readonly UIBinding.IntProperty _privateCharNumProperty = new UIBinding.IntProperty();
        public int CharNum
        {
            get { return this._privateCharNumProperty.GetValue();}
            set { this._privateCharNumProperty.SetValue(value);}
        }

        /// <summary>
        /// Sprite name of the type icon. ClickButton switches it between the _1 variant when the
        /// button is selected and the _2 variant otherwise.
        /// </summary>
        readonly UIBinding.Property<string> _privateTypeProperty = new UIBinding.Property<string>();
        public string Type
        {
            get { return this._privateTypeProperty.GetValue();}
            set { this._privateTypeProperty.SetValue(value);}
        }
        readonly UIBinding.BoolProperty _privateActivedProperty = new UIBinding.BoolProperty();
        public bool Actived
        {
            get { return this._privateActivedProperty.GetValue();}
            set { this._privateActivedProperty.SetValue(value);}
        }
        /// <summary>
        /// Type this button filters by. The All row stores (PlaneCharType)99, which ClickButton
        /// maps to Index 0 and getPlaneCharTypeIcon sends to its default branch.
        /// </summary>
        public PlaneCharType PlaneCharType;
    }

    //战机角色品质item
    public class PlaneCharPreviewQualityItem : UIBinding.ItemContext
    {
        readonly UIBinding.IntProperty _privateQialityIntProperty = new UIBinding.IntProperty();
        public int QialityInt
        {
            get { return this._privateQialityIntProperty.GetValue();}
            set { this._privateQialityIntProperty.SetValue(value);}
        }
        /// <summary>
        /// Background sprite chosen by UIDataUtils from the quality, its position i and the total
        /// number of allowed qualities, so the first and last entries can differ from the middle
        /// ones.
        /// </summary>
        readonly UIBinding.Property<string> _privateQualityBgProperty = new UIBinding.Property<string>();
        public string QualityBg
        {
            get { return this._privateQualityBgProperty.GetValue();}
            set { this._privateQualityBgProperty.SetValue(value);}
        }

    }

    //等级提示item
    public class PlaneCharPreviewLevelTipsItem : UIBinding.ItemContext
    {
        /// <summary>
        /// Row for one quality from Rare to Gold, stored at that quality's int value, with the
        /// level range read from the trait misc config.
        /// </summary>
        readonly UIBinding.Property<string> _privateQualityProperty = new UIBinding.Property<string>();
        public string Quality
        {
            get { return this._privateQualityProperty.GetValue();}
            set { this._privateQualityProperty.SetValue(value);}
        }
        readonly UIBinding.IntProperty _privateMinLevelProperty = new UIBinding.IntProperty();
        public int MinLevel
        {
            get { return this._privateMinLevelProperty.GetValue();}
            set { this._privateMinLevelProperty.SetValue(value);}
        }
        readonly UIBinding.IntProperty _privateMaxLevelProperty = new UIBinding.IntProperty();
        public int MaxLevel
        {
            get { return this._privateMaxLevelProperty.GetValue();}
            set { this._privateMaxLevelProperty.SetValue(value);}
        }
    }

    public class PopPage_PlaneCharPreview : AbstractPage
    {
        /// <summary>
        /// Scrolled back to the top (1f) after every button click, so a new filter starts at its
        /// first row.
        /// </summary>
        public ScrollRect scrollRect;
        string CurPlaneCode;
        /// <summary>
        /// Category of the current plane. It decides the allowed qualities and the slot tip text,
        /// and is reloaded on every bring-in.
        /// </summary>
        PlaneCategory CurPlaneCat;

        /// <summary>
        /// Qualities the current category allows, in config order. RefershThisPlaneCanGetQualitys
        /// sets it and RefershPlaneCharItem reads it for every row, so it must be filled before the
        /// first ClickButton.
        /// </summary>
        List<PlaneCharQuality> CurPlaneCanGetPlaneCharQualitys;



        readonly UIBinding.Property<string> _privateTipsProperty = new UIBinding.Property<string>();
        public string Tips
        {
            get { return this._privateTipsProperty.GetValue();}
            set { this._privateTipsProperty.SetValue(value);}
        }
        /// <summary>
        /// 0 means all types; any other value is the int of the selected PlaneCharType and filters
        /// the trait rows.
        /// </summary>
        readonly UIBinding.IntProperty _privateIndexProperty = new UIBinding.IntProperty();
        public int Index
        {
            get { return this._privateIndexProperty.GetValue();}
            set { this._privateIndexProperty.SetValue(value);}
        }
        readonly UIBinding.Collection<PlaneCharPreviewItem> _privateItemList = new UIBinding.Collection<PlaneCharPreviewItem>();
        public UIBinding.Collection<PlaneCharPreviewItem> ItemList
        {
            get { return this._privateItemList;}
        }
        readonly UIBinding.Collection<PlaneCharPreviewQualityItem> _privateQualityList = new UIBinding.Collection<PlaneCharPreviewQualityItem>();
        public UIBinding.Collection<PlaneCharPreviewQualityItem> QualityList
        {
            get { return this._privateQualityList;}
        }
        readonly UIBinding.Collection<PlaneCharPreviewLevelTipsItem> _privateLevelTipsList = new UIBinding.Collection<PlaneCharPreviewLevelTipsItem>();
        public UIBinding.Collection<PlaneCharPreviewLevelTipsItem> LevelTipsList
        {
            get { return this._privateLevelTipsList;}
        }
        readonly UIBinding.Collection<PlaneCharPreviewBtnItem> _privateLeftBtnList = new UIBinding.Collection<PlaneCharPreviewBtnItem>();
        public UIBinding.Collection<PlaneCharPreviewBtnItem> LeftBtnList
        {
            get { return this._privateLeftBtnList;}
        }

        /// <summary>
        /// Empty while rows exist; otherwise it holds the "no trait" message naming the current
        /// filter.
        /// </summary>
        readonly UIBinding.Property<string> _privateDntHavTipsProperty = new UIBinding.Property<string>();
        public string DntHavTips
        {
            get { return this._privateDntHavTipsProperty.GetValue();}
            set { this._privateDntHavTipsProperty.SetValue(value);}
        }


        /// <summary>
        /// Set to 30 in OnCreate and not changed elsewhere in this page.
        /// </summary>
        readonly UIBinding.IntProperty _privateMaxLevelProperty = new UIBinding.IntProperty();
        public int MaxLevel
        {
            get { return this._privateMaxLevelProperty.GetValue();}
            set { this._privateMaxLevelProperty.SetValue(value);}
        }
        #region Page
        /// <summary>
        /// Runs once per page instance. The level tips and button rows set up here do not depend on
        /// the plane. Counts and the selection are filled later in OnBringIn.
        /// </summary>
        public override void OnCreate()
        {
            RefershLevelItemTips();

            MaxLevel = 30;
            // Row 0 is the All entry. Its Type icon is not set here; ClickButton assigns it when
            // the row is selected or deselected.
            PlaneCharPreviewBtnItem item_0 = UIBinding.UIBindingHelper.GetItem<PlaneCharPreviewBtnItem>(0, LeftBtnList);
            item_0.CharNum = 0;
            item_0.Title = LanguageManager.GetValue("AttributeTitle_All");
            item_0.PlaneCharType = (PlaneCharType)99;


            // Button rows are placed at the int value of each type from Maneuver to Command, which
            // RefershLeftCharNum and ClickButton rely on to find them again.
            for (PlaneCharType i = PlaneCharType.Maneuver; i <= PlaneCharType.Command; i++)
            {
                PlaneCharPreviewBtnItem item = UIBinding.UIBindingHelper.GetItem<PlaneCharPreviewBtnItem>((int)i, LeftBtnList);
                item.CharNum = 0;
                item.Title = LanguageManager.GetValue("Attribute_" + i);
                item.PlaneCharType = i;
                item.Type = getPlaneCharTypeIcon(i);
            }

            // Paired with the removal in OnDestroy, so the handler is attached once for the page's
            // whole lifetime.
            LeftBtnList.OnItemSelect += ClickButton;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            LeftBtnList.OnItemSelect -= ClickButton;
        }


        /// <summary>
        /// Trait groups of the current plane, keyed by string. Each list holds variants of one
        /// trait across qualities. Element 0 supplies the fields shared by the group, such as type,
        /// icon, name and attribute types.
        /// </summary>
        Dictionary<string, List<PlaneCharacter>> data;
        /// <summary>
        /// Order matters: the plane and category are resolved first, then data and the quality list
        /// are loaded. Only then do the counts run and All is selected, because the last step draws
        /// rows from both.
        /// </summary>
        public override void OnBringIn()
        {
            CurPlaneCode = Param.Get("planeCode", (string)null);
            CurPlaneCat = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(CurPlaneCode);


            var charCfgData = CfgDataCollection.GetPlaneCharacterCfgData();
            // Also passes the full type ids the player already holds for this plane, so the
            // returned groups can depend on what is owned.
            data = charCfgData.GetPlaneSubCharacters(CurPlaneCode, CurPlaneCat, ProfileMgr.PlaneCharacterProfile.GetExistPlaneCharFullTypeIds(CurPlaneCode));



            RefershThisPlaneCanGetQualitys();


            RefershLeftCharNum();
            // Selects the All button on every bring-in, so each visit starts unfiltered.
            ClickButton(UIBinding.UIBindingHelper.GetItem<PlaneCharPreviewBtnItem>(0, LeftBtnList));
        }


        /// <summary>
        /// Clears the selection flags, so a stale Actived state is not shown when the page opens
        /// again.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);

            if (LeftBtnList.SelectedItem != null) {
                ((PlaneCharPreviewBtnItem)LeftBtnList.SelectedItem).Actived = false;
                LeftBtnList.SelectedItem = null;
            }
        }
        #endregion

        //点击左侧button
        public void ClickButton(UIBinding.ItemContext model)
        {
            // A model that is not a button row changes no filter, but the scroll reset and the
            // SelectedItem clear below still run.
            PlaneCharPreviewBtnItem item;
            if ((item = (model as PlaneCharPreviewBtnItem)) != null) {
                // The previous button is tracked through LastSelectedItem; it gets its flag
                // cleared and its unselected icon back before the new one is marked.
                if (LeftBtnList.LastSelectedItem != null) {
                    PlaneCharPreviewBtnItem lastItem = ((PlaneCharPreviewBtnItem)LeftBtnList.LastSelectedItem);
                    lastItem.Actived = false;
                    lastItem.Type = getPlaneCharTypeIcon(lastItem.PlaneCharType, false);
                }

                // The All marker 99 becomes 0, and any other type becomes its int value. For
                // example, selecting the Attack button sets Index to the int of Attack, and only
                // Attack groups pass the filter.
                Index = item.PlaneCharType == (PlaneCharType)99 ? 0 : (int)item.PlaneCharType;
                item.Actived = true;
                item.Type = getPlaneCharTypeIcon(item.PlaneCharType, true);
                LeftBtnList.LastSelectedItem = item;

                RefershPlaneCharItem();
            }
            scrollRect.verticalNormalizedPosition = 1f;
            // Selection is tracked through LastSelectedItem instead, and SelectedItem is cleared
            // after each click.
            LeftBtnList.SelectedItem = null;
        }


        /// <summary>
        /// Example: three groups whose first entries are Attack, Attack and Command give All 3,
        /// Attack 2, Command 1 and 0 for every other type.
        /// </summary>
        void RefershLeftCharNum()
        {
            // Counts groups, not variants, since data holds one entry per trait group.
            UIBinding.UIBindingHelper.GetItem<PlaneCharPreviewBtnItem>(0, LeftBtnList).CharNum = data.Count;

            Dictionary<PlaneCharType, int> planeTypeNumsDict = getPlaneCharTypeNumsDict();
            for (PlaneCharType i = PlaneCharType.Maneuver; i <= PlaneCharType.Command; i++)
            {
                PlaneCharPreviewBtnItem item = UIBinding.UIBindingHelper.GetItem<PlaneCharPreviewBtnItem>((int)i, LeftBtnList);
                // Types with no group get an explicit 0, so a count from an earlier plane does not
                // linger on a reused row.
                if (planeTypeNumsDict.ContainsKey(i))
                {
                    item.CharNum = planeTypeNumsDict[i];
                }
                else
                {
                    item.CharNum = 0;
                }
            }
        }

        //获取当前战机特性类型数量
        Dictionary<PlaneCharType, int> getPlaneCharTypeNumsDict()
        {
            // Counts each group once, by the CharType of its first entry. Every list in data
            // therefore needs at least one element.
            Dictionary<PlaneCharType, int> planeTypeNumsDict = new Dictionary<PlaneCharType, int>();
            var charas = data.GetEnumerator();
            while (charas.MoveNext())
            {
                if (planeTypeNumsDict.ContainsKey(charas.Current.Value[0].CharType))
                {
                    planeTypeNumsDict[charas.Current.Value[0].CharType]++;
                }
                else
                {
                    planeTypeNumsDict[charas.Current.Value[0].CharType] = 1;
                }
            }

            return planeTypeNumsDict;
        }

        /// <summary>
        /// Selected buttons get the _1 sprite and others get _2. Any value outside the five listed
        /// types, including the 99 All marker, falls to the All icons.
        /// </summary>
        string getPlaneCharTypeIcon(PlaneCharType type, bool selected = false)
        {
            switch (type)
            {
                case PlaneCharType.Maneuver:
                    return selected ? "Sp_Icon_Dynamic_1" : "Sp_Icon_Dynamic_2";
                case PlaneCharType.Suevival:
                    return selected ? "Sp_Icon_Suevival_1" : "Sp_Icon_Suevival_2";
                case PlaneCharType.Attack:
                    return selected ? "Sp_Icon_Attack_1" : "Sp_Icon_Attack_2";
                case PlaneCharType.GetDown:
                    return selected ? "Sp_Icon_ToGroind_1" : "Sp_Icon_ToGroind_2";
                case PlaneCharType.Command:
                    return selected ? "Sp_Icon_Command_1" : "Sp_Icon_Command_2";
                default:
                    return selected ? "Sp_Icon_All_1" : "Sp_Icon_All_2";
            }
        }

        //刷新战机当前类型角色解锁条件提示
        void RefershThisPlaneCanGetQualitys()
        {
            // The tip is a localized format string, and the category's slot tip text fills its
            // placeholder.
            string getRandomStr = LanguageManager.GetValue("GetRandomSubAttributeTip");
            Tips = string.Format(getRandomStr, UIDataUtils.GetPlaneCharSubSloatItemTips(CurPlaneCat));


            CurPlaneCanGetPlaneCharQualitys = CfgDataCollection.GetPlaneCharacterMiscCfgData().GetPlaneCharQualities(CurPlaneCat);
            int qualityCount = CurPlaneCanGetPlaneCharQualitys.Count;
            // One header item per allowed quality at positions 0..count-1. For example, three
            // qualities fill items 0, 1 and 2, each with a background picked from its position out
            // of 3.
            for (int i = 0; i < qualityCount; i++)
            {
                PlaneCharPreviewQualityItem item = UIBinding.UIBindingHelper.GetItem<PlaneCharPreviewQualityItem>(i, QualityList);

                item.QialityInt = (int)CurPlaneCanGetPlaneCharQualitys[i];
                item.QualityBg = UIDataUtils.GetPlaneCharPreviewQualityBg(CurPlaneCanGetPlaneCharQualitys[i], i, qualityCount);
            }

            // Passes the number of header items just filled along with QualityList.
            PageHepler.RemoveMoreoutItem(qualityCount, QualityList);
        }

        //刷新战机等级解锁条件
        void RefershLevelItemTips()
        {
            var charMiscCfgData = CfgDataCollection.GetPlaneCharacterMiscCfgData();
            // Walks quality values from Rare to Gold and uses each int value as the row index. The
            // qualities between them must be consecutive enum values for the rows to line up.
            for (PlaneCharQuality i = PlaneCharQuality.Rare; i <= PlaneCharQuality.Gold; i++)
            {
                PlaneCharPreviewLevelTipsItem item = UIBinding.UIBindingHelper.GetItem<PlaneCharPreviewLevelTipsItem>((int)i, LevelTipsList);
                item.Quality = LanguageManager.GetValue("BlueprintClass", i);

                int minLevel;
                int maxLevel = 0;
                charMiscCfgData.GetPlaneCharQualityMinMaxLevel(i, out minLevel, out maxLevel);

                item.MinLevel = minLevel;
                item.MaxLevel = maxLevel;
            }
        }



        /// <summary>
        /// Rebuilds the trait rows for the current Index. Rows are packed from 0 in the iteration
        /// order of data, and each row gets one value column per allowed quality. It writes
        /// DntHavTips when nothing matched.
        /// </summary>
        void RefershPlaneCharItem()
        {
            var charCfgData = CfgDataCollection.GetPlaneCharacterCfgData();
            int charNum = data.Count;
            // Number of rows written so far, and also the index of the next one, so rows that the
            // filter skips leave no gaps.
            int rowCount = 0;

            var planeCharMiscCfgData = CfgDataCollection.GetPlaneCharacterMiscCfgData();
            var charas = data.GetEnumerator();
            while (charas.MoveNext())
            {
                List<PlaneCharacter> characters = charas.Current.Value;
                PlaneCharacter pchar = characters[0];
                // Index 0 keeps every group. Otherwise the type of the group's first entry must
                // equal Index.
                if ((int)pchar.CharType == Index || Index == 0)
                {

                    PlaneCharPreviewItem item = UIBinding.UIBindingHelper.GetItem<PlaneCharPreviewItem>(rowCount, ItemList);

                    //公共特性
                    string charTagid = pchar.CharTypeId;
                    item.CharIcon = UIDataUtils.GetPlaneCharIcon(charTagid);

                    item.CharName = UIDataUtils.GetPlaneCharName(pchar.CharFullTypeId);
                    item.CharType = UIDataUtils.GetPlaneCharRequirePlaneNatureName(pchar.RequirePlaneNature);

                    item.Type01 = LanguageManager.GetValue("attr_" + pchar.PlaneAttrType);

                    string attrDes = UIDataUtils.GetPlaneCharAttrDes(pchar.CharFullTypeId);
                    // Placeholders in the description are filled with empty strings: two when the
                    // trait shows two attributes, otherwise one.
                    if (pchar.NeedDispTwoAttr2UI())
                    {
                        item.Type02 = LanguageManager.GetValue("attr_" + pchar.PlaneAttrType_2);
                        item.CharAttrDes = string.Format(attrDes, "", "");
                    }
                    else
                    {
                        item.Type02 = "";
                        item.CharAttrDes = string.Format(attrDes, "");
                    }


                    // Read once per row, so every row gets the same number of value columns as the
                    // quality header.
                    int qualityCount = CurPlaneCanGetPlaneCharQualitys.Count;
                    // Runs over the allowed qualities by list index, from the lowest to the highest
                    // allowed.
                    for (int j = 0; j < qualityCount; j++)
                    {
                        PlaneCharPreviewValueItem valueItem = UIBinding.UIBindingHelper.GetItem<PlaneCharPreviewValueItem>(j, item.ItemList);
                        valueItem.QialityInt = (int)CurPlaneCanGetPlaneCharQualitys[j];

                        // Looks for the variant in this group whose quality matches column j. The
                        // result is null when the group has no such variant, and that column is
                        // then left blank.
                        PlaneCharacter rPlaneCharacter = characters.Find((__char) => { return (int)__char.CharQuality == (int)CurPlaneCanGetPlaneCharQualitys[j]; });


                        valueItem.UseIncompleteBg = qualityCount - 1 == j;

                        if (rPlaneCharacter == null)
                        {
                            valueItem.Value01 = "";
                            valueItem.Value02 = "";
                        }
                        else
                        {
                            // Values are turned positive before formatting, so a negative range
                            // reads as a plain percentage. Value02 is filled only when that
                            // variant shows a second attribute.
                            float minAttr = 0, maxAttr = 0, minAttr2 = 0, maxAttr2 = 0;
                            rPlaneCharacter.GetPlaneCharMinMaxAttr(out minAttr, out maxAttr, out minAttr2, out maxAttr2);
                            minAttr = Mathf.Abs(minAttr);
                            maxAttr = Mathf.Abs(maxAttr);
                            minAttr2 = Mathf.Abs(minAttr2);
                            maxAttr2 = Mathf.Abs(maxAttr2);
                            valueItem.Value01 = (minAttr * 100f).ToString() + "%~" + (maxAttr * 100f).ToString() + "%";

                            if (rPlaneCharacter.NeedDispTwoAttr2UI())
                            {
                                valueItem.Value02 = (minAttr2 * 100f).ToString() + "%~" + (maxAttr2 * 100f).ToString() + "%";
                            }
                            else
                            {
                                valueItem.Value02 = "";
                            }
                        }
                    }

                    // Counts only groups that passed the filter.
                    rowCount++;

                    //剔除多余的item
                    PageHepler.RemoveMoreoutItem(qualityCount, item.ItemList);
                }
            }

            // With no matching group, the message takes the localized title of the current filter,
            // for example the Command title when Index is 5.
            if (rowCount == 0)
            {
                DntHavTips = string.Format(LanguageManager.GetValue("NoAttributeCanResearch"), getCurTitleBtnStr());
            }
            else
            {
                DntHavTips = "";
            }

            //剔除多余的item
            PageHepler.RemoveMoreoutItem(rowCount, ItemList);
        }

        /// <summary>
        /// Index 1 to 5 map to the five category titles. Any other value, including 0, gives the
        /// All title. These keys differ from the "Attribute_" keys used for the button titles in
        /// OnCreate.
        /// </summary>
        string getCurTitleBtnStr()
        {
            if (Index == 1)
            {
                return LanguageManager.GetValue("AttributeTitle_Maneuver");
            }
            else if (Index == 2)
            {
                return LanguageManager.GetValue("AttributeTitle_Existence");
            }
            else if (Index == 3)
            {
                return LanguageManager.GetValue("AttributeTitle_Attack");
            }
            else if (Index == 4)
            {
                return LanguageManager.GetValue("AttributeTitle_ToGround");
            }
            else if (Index == 5)
            {
                return LanguageManager.GetValue("AttributeTitle_Command");
            }
            else
            {
                return LanguageManager.GetValue("AttributeTitle_All");
            }
        }



    }

}
