/*
 * Hosts two tab pages for one plane, the trait preview and the dev sort tab, and switches between
 * them. On bring-in it reads "planeCode" from the page params and opens tab 0. Each tap stores the
 * chosen index in BtnIndex and passes the same plane code on to that tab.
 */
using Dravinix;
using UnityEngine;
using DG.Tweening;
using VelviVo;
using DG.Tweening.Core;

namespace VelviVo
{
    public class PopPage_PlaneCharMisc : AbstractPage
    {
        [SerializeField] string CurPlaneCode;
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get { return this._privateTitleProperty.GetValue();}
            set { this._privateTitleProperty.SetValue(value);}
        }
        
        /// <summary>
        /// Indexed directly by BtnIndex, so index 0 opens the preview tab and index 1 opens the
        /// sort tab.
        /// </summary>
        string[] subPages = new string[] { "PopPage_PlaneCharPreview", "PopPage_PlaneCharDevSort" };

        readonly UIBinding.Property<int> _privateBtnIndexProperty = new UIBinding.Property<int>();
        public int BtnIndex
        {
            get { return this._privateBtnIndexProperty.GetValue();}
            set { this._privateBtnIndexProperty.SetValue(value);}
        }
        #region Page

        public override void OnBringIn()
        {
            CurPlaneCode = Param.Get("planeCode", (string)null);
            // Always starts on tab 0 when the page is brought in, whatever tab was open before.
            OnTapTopBtn(new object[] { 0 });
        }

        public override void OnCreate()
        {
        }
        #endregion

        public void OnTapTopBtn(object[] param)
        {
            // param[0] must hold a boxed int of 0 or 1. Any other value throws when it indexes
            // subPages.
            BtnIndex = (int)param[0];
            ShowTabPage(subPages[BtnIndex], PageParam.Hash("planeCode", CurPlaneCode));
        }
    }
}
