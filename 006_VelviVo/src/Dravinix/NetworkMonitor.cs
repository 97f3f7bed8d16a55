/*
 * Shows a disconnect page once internet reachability has been lost for more than one frame, and
 * hides it when reachability returns; the page's Retry action disables this monitor and logs out.
 */
using Cysharp.Threading.Tasks;
using Photon.Pun.UtilityScripts;
using UnityEngine;

namespace Dravinix
{
    public class NetworkMonitor : MonoBehaviour
    {
        private int _disconnectedFrame = 0;
        private bool _unreachPageShow = false;
        
        void Update()
        {
            if (!Dravinix.Common.Utility.InternetReachabe)
            {
                if (_disconnectedFrame == 0)
                {
                    _disconnectedFrame = Time.frameCount;
                }

                // Ignores a one-frame drop: if reachability is lost at frame 100, the page can
                // appear from frame 102.
                if (Time.frameCount > _disconnectedFrame + 1)
                {
                    // The flag keeps the page from being shown again on every frame while offline.
                    if (_unreachPageShow)
                    {
                        return;
                    }
                    
                    NetworkDisconnectPage.Show("NetworkUnreachPage", "ConnectFailed", "ConnectFailedMsg", "Retry", () =>
                    {
                        enabled = false;
                        Utils.Logout(false);
                    });
                    _unreachPageShow = true;
                }
            }
            else
            {
                _disconnectedFrame = 0;
                if (_unreachPageShow)
                {
                    NetworkDisconnectPage.Hide("NetworkUnreachPage");
                    _unreachPageShow = false;
                }
            }
        }
    }
}
