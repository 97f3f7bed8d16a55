/*
 * Tab page with empty create and bring-in hooks; PopPage_PlaneCharMisc opens it as its second tab.
 */
using Dravinix;
using UnityEngine;
using DG.Tweening;
using VelviVo;
using DG.Tweening.Core;

namespace VelviVo
{
    public class PopPage_PlaneCharDevSort : AbstractPage
    {
        #region Page

        public override void OnBringIn()
        {
        }

        public override void OnCreate()
        {
        }
        #endregion
    }
}
