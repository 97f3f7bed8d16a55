/*
 * Steps through an intro sequence. Each call to NextStep hides the current left image and right
 * content, greys its progress point, and reveals the next set. After the last step, SkipNext
 * closes this page and opens the login page.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    public class FirstPage : LanviRoBasePage
    {
        public GameObject[] LeftImgs;
        public GameObject[] RightContents;
        public Image[] Points;

        /// <summary>
        /// Indexes all three arrays, so RightContents and Points must be at least as long as
        /// LeftImgs.
        /// </summary>
        private int CurStep = 0;

        public void NextStep()
        {
            LeftImgs[CurStep].SetActive(false);
            RightContents[CurStep].SetActive(false);
            ColorUtility.TryParseHtmlString("#878787", out Color pointColor);
            Points[CurStep].color = pointColor;
            CurStep++;
            // The length of LeftImgs alone decides when the sequence ends.
            if (CurStep >= LeftImgs.Length)
            {
                SkipNext();
                return;
            }

            LeftImgs[CurStep].SetActive(true);
            RightContents[CurStep].SetActive(true);
            Points[CurStep].color = Color.white;
        }

        public void SkipNext()
        {
            Close();
            Show(PageType.LoginPage).Forget();
        }
    }
}
