/*
 * Toggles a close-up camera mode. Each call to Action broadcasts the state being entered, asks the
 * ViewControl to focus or unfocus, and flips IsCloseUp. On entry it opens the close-up page. On
 * exit it returns from that page, first refocusing the main page's current plane when the close-up
 * was opened from plane info.
 */
using System;
using Dravinix;
using VelviVo;
using UnityEngine;

namespace Dravinix
{
    public class CameraCloseUp : MonoSingleton<CameraCloseUp>
    {
        public GameObject focusPlane;

        public bool IsCloseUp { get; private set; }
        public ViewControl vc;

        private bool isFromPlaneInfo;

        protected override void Construct()
        {
        }

        public void Action(bool isFromPlaneInfo = false)
        {
            // Broadcast and Play both receive the state being entered, which is computed before
            // IsCloseUp flips a few lines below.
            Messenger<bool>.Broadcast("MainUICloseUpUpdate", !IsCloseUp);

            Play(!IsCloseUp);

            IsCloseUp = !IsCloseUp;
            if (IsCloseUp)
            {
                this.isFromPlaneInfo = isFromPlaneInfo;
                PageMgr.ShowBasePage("CloseUpPage", null);
            }
            else
            {
                if (this.isFromPlaneInfo)
                {
                    if (PageCaches.InstAC.GetPage("MainPage") is MainPage p && p)
                    {
                        MonoSingleton<Han>.InstAC.FocusPlane(p.CurrentPlane, p.CurrentEggPlane);
                    }
                }

                PageMgr.ReturnPage();
            }
        }

        public void Play(bool forward)
        {
            vc.Focus(forward);
        }

        protected override void Release()
        {
        }
    }
}
