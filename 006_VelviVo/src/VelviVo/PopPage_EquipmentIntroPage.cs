/*
 * First tab of the equipment help popup. OnCreate fills the model once with the upper-cased title
 * and the localized message and hint texts, and OnBringIn does nothing, so the texts stay fixed
 * for the page's lifetime.
 */
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_EquipmentIntroPage : AbstractPage<PopPage_EquipmentIntroPageModel>
    {
        public override void OnBringIn()
        {
        }

        public override void OnCreate()
        {
            StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("EquipIntroTitle"));
            StandardModel.Msg = LanguageManager.GetValue("EquipIntroMsg");
            StandardModel.Hint_Engine = LanguageManager.GetValue("EquipIntro_Engine");
            StandardModel.Hint_Armor = LanguageManager.GetValue("EquipIntro_Armor");
            StandardModel.Hint_Radar = LanguageManager.GetValue("EquipIntro_Radar");
            StandardModel.Hint_Crane = LanguageManager.GetValue("EquipIntro_Crane");
        }
    }
}
