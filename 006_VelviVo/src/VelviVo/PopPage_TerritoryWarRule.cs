/*
 * Builds the war-rule page. Rule texts looked up by key are split on line breaks into RuleTips
 * rows, and a template score label is cloned once for each score value of territory levels 5 down
 * to 1. OnCreate builds the score labels before the rule lists, and it relies on scoreLabel and
 * scoreParent being assigned beforehand.
 */
using System;
using System.Linq;
using UIBinding;
using UnityEngine;
using Object = System.Object;

namespace VelviVo
{
    public static class RuleTipsFactory
    {
        /// <summary>
        /// The key is resolved to localized text, then each line becomes the row at the same index;
        /// for example, "a\nb" fills rows 0 and 1. A trailing line break yields an empty last row.
        /// </summary>
        public static void InitRules(UIBinding.Collection<RuleTips> itemList, string rules)
        {

              rules = LanguageManager.GetValue(rules);
            string[] split = rules.Split('\n');
            for (int i = 0, length = split.Length; i < length; i++)
            {
                var item = i.GetItem<RuleTips>(itemList);
                item.Tips = split[i];
            }
        }
        
    }

    public class RuleTips : ItemContext
    {
        public String Tips
        {
            get { return _privateTipsProperty.GetValue(); }
            set { _privateTipsProperty.SetValue(value); }
        }

        readonly UIBinding.Property<String> _privateTipsProperty = new UIBinding.Property<String>();
    }

    public class PopPage_TerritoryWarRule : AbstractPage
    {
        public RectTransform scoreParent;
        public CustomUI.CustomText scoreLabel;
        public UIBinding.Collection<RuleTips> JoinWarDes => _privateJoinWarDes;
        public UIBinding.Collection<RuleTips> TerritoryPointDes => _privateTerritoryPointDes;
        public bool HideBottom
        {
            get { return _privateHideBottomProperty.GetValue(); }
            set { _privateHideBottomProperty.SetValue(value); }
        }
        public String Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        readonly UIBinding.Collection<RuleTips> _privateJoinWarDes = new UIBinding.Collection<RuleTips>();
        readonly UIBinding.Collection<RuleTips> _privateTerritoryPointDes = new UIBinding.Collection<RuleTips>();
        readonly UIBinding.BoolProperty _privateHideBottomProperty = new UIBinding.BoolProperty();
        readonly UIBinding.Property<String> _privateTitleProperty = new UIBinding.Property<String>();

        public override void OnCreate()
        {
            HideBottom = true;
            CreateTerritoryScore();
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("EmpireWarTitle"));
            RuleTipsFactory.InitRules(JoinWarDes, "JoinWarDes");
            RuleTipsFactory.InitRules(TerritoryPointDes, "TerritoryPointDes");
        }

        public override void OnBringIn()
        {

        }

        private void CreateTerritoryScore()
        {

            var dic = Dravinix.CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryCfg();
            // Levels are walked from 5 down to 1, six labels each, so at most 30 labels are
            // created, in that order, under scoreParent.
            for (int i = 5; i >= 1; i--)
            {
                try
                {
                    // First takes the first config entry at this level. With none, it throws
                    // before any label is made, and the catch logs the exception so that level is
                    // skipped while the rest continue.
                    var data = dic.First(o => o.Value.level == i).Value;
                    CreateTerritoryLabel(data.score_Occupy);
                    CreateTerritoryLabel(data.score_Output);
                    CreateTerritoryLabel(data.score_OffensiveSuccess);
                    CreateTerritoryLabel(data.score_OffensiveFailure);
                    CreateTerritoryLabel(data.score_DefenceSucces);
                    CreateTerritoryLabel(data.score_DefenceFailure);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void CreateTerritoryLabel(int score)
        {
            // Each label is a new clone under scoreParent. The clone is enabled and shows the
            // score as a plain decimal number.
            var o = UnityEngine.Object.Instantiate(scoreLabel, scoreParent);
            o.enabled = true;
            o.text = score.ToString();

        }
    }
}
