/*
 * Help popup whose top buttons switch between two sub-pages, chosen by index into subPages; each
 * bring-in resets it to the first tab.
 */
using UnityEngine;

namespace VelviVo {
    public class PopPage_EquipmentHelpPage : AbstractPage {
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        readonly UIBinding.Property<int> _privateBtnIndexProperty = new UIBinding.Property<int>();
        public int BtnIndex {
            get => _privateBtnIndexProperty.GetValue();
            set => _privateBtnIndexProperty.SetValue(value);
        }

        string[] subPages = new string[]
        {
            "PopPage_EquipmentIntroPage",
            "PopPage_EquipmentIntroSort",
        };

        public override void OnBringIn() {
            OnTapTopBtn(new object[] { 0 });
        }

        public override void OnCreate() {

        }

        /// <summary>
        /// param[0] must be a boxed int of 0 or 1, because the direct cast and the subPages index
        /// accept nothing else; 1 shows PopPage_EquipmentIntroSort.
        /// </summary>
        public void OnTapTopBtn(object[] param) {
            BtnIndex = (int)param[0];
            ShowTabPage(subPages[BtnIndex]);
        }
    }
}
