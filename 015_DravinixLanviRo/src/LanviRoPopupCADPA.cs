/*
 * Popup that fills its long text on Start from a text asset named after the current language.
 * ChineseSimplified is used when it is the current language and English otherwise, e.g. any other
 * language loads English_cadpa. Confirming closes the popup.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;


namespace Dravinix.LanviRo
{
    public class LanviRoPopupCADPA : LanviRoBasePopup
    {
        public LanviRoLongText Content;

        private void Start()
        {
            Content.SetText(LoadContent());
        }

        private string LoadContent()
        {
            var language = LanguageMgr.CurrentLanguage;
            if (language != SystemLanguage.ChineseSimplified)
            {
                language = SystemLanguage.English;
            }

            var f = Loader.LoadAsset<TextAsset>($"{language}_cadpa");
            return f.text;
        }

        public void OnTapConfirm()
        {
            Close();
        }
    }
}
