/*
 * Shows a help popup about reputation score: on each showing it sets the title and fills a rule
 * list from the "ReputationScoreTip" text entries.
 */
using VelviVo;

using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    //信誉度
    public class PopPage_CreditScoreHelper : AbstractPage
    { 
        
        public string Title { get { return _privateTitleProperty.GetValue(); } set {_privateTitleProperty.SetValue(value); } }
        public Collection<RuleTips> CreditScoreDes { get {return _privateCreditScoreDes;} }

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Collection<RuleTips> _privateCreditScoreDes = new Collection<RuleTips>();

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            Title = LanguageManager.GetValue("ReputationScore").ToTitleUpper(); 
            // Rules are rebuilt from the language data on every showing.
            RuleTipsFactory.InitRules(CreditScoreDes, "ReputationScoreTip");

        }
    }

}
