/*
 * Shows up to three planes with their scores, taken from a comma-separated string passed under
 * planeStr. Both OnBringIn and OnRefresh parse the string. Each comma part is split at a colon
 * into a plane code, which becomes a localized full name, and an integer score. PlaneNum holds the
 * total part count, but only the first three parts fill PlaneName/Score, PlaneName_1/Score_1 and
 * PlaneName_2/Score_2.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;
using YooAsset;

namespace Dravinix
{
    public class RecruitsRankBubble : AbstractBubble
    {
        private readonly Property<int> _privatePlaneNumProperty = new Property<int>();
        public int PlaneNum
        {
            get { return _privatePlaneNumProperty.GetValue(); }
            set { _privatePlaneNumProperty.SetValue(value); }
        }
        
        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        public string PlaneName
        {
            get { return _privatePlaneNameProperty.GetValue(); }
            set { _privatePlaneNameProperty.SetValue(value); }
        }
        
        private readonly Property<int> _privateScoreProperty = new Property<int>();
        public int Score
        {
            get { return _privateScoreProperty.GetValue(); }
            set { _privateScoreProperty.SetValue(value); }
        }
        
        private readonly Property<string> _privatePlaneName_1Property = new Property<string>();
        public string PlaneName_1
        {
            get { return _privatePlaneName_1Property.GetValue(); }
            set { _privatePlaneName_1Property.SetValue(value); }
        }
        
        private readonly Property<int> _privateScore_1Property = new Property<int>();
        public int Score_1
        {
            get { return _privateScore_1Property.GetValue(); }
            set { _privateScore_1Property.SetValue(value); }
        }
        
        private readonly Property<string> _privatePlaneName_2Property = new Property<string>();
        public string PlaneName_2
        {
            get { return _privatePlaneName_2Property.GetValue(); }
            set { _privatePlaneName_2Property.SetValue(value); }
        }
        
        private readonly Property<int> _privateScore_2Property = new Property<int>();
        public int Score_2
        {
            get { return _privateScore_2Property.GetValue(); }
            set { _privateScore_2Property.SetValue(value); }
        }
        
        public override void OnBringIn()
        {
            OnRefresh();
        }

        public override void OnRefresh()
        {
            // An absent or empty planeStr leaves every property with its previous value.
            var str = Param.TryPopGet<string>("planeStr", string.Empty);
            if (!string.IsNullOrEmpty(str))
            {
                // Example: "A:120,B:95" gives PlaneNum 2, fills the first two name and score
                // pairs, and leaves the third pair unchanged. A part without a colon, or a score
                // that is not integer text, throws.
                var strArr = str.Split(',');
                // Split always returns at least one element for a non-empty string, so the
                // PlaneNum > 0 check below always passes.
                PlaneNum = strArr.Length;
                if (PlaneNum > 0)
                {
                    var itemDetails = strArr[0].Split(':');
                    PlaneName = LocalizeUtils.GetPlaneFullName(itemDetails[0]);
                    Score = int.Parse(itemDetails[1]);
                    if (PlaneNum > 1)
                    {
                        itemDetails = strArr[1].Split(':');
                        PlaneName_1 = LocalizeUtils.GetPlaneFullName(itemDetails[0]);
                        Score_1 = int.Parse(itemDetails[1]);
                        if (PlaneNum > 2)
                        {
                            itemDetails = strArr[2].Split(':');
                            PlaneName_2 = LocalizeUtils.GetPlaneFullName(itemDetails[0]);
                            Score_2 = int.Parse(itemDetails[1]);
                        }
                    }
                }
            }
        }
    }
}
