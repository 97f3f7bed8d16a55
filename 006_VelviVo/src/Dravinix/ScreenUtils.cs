/*
 * Returns Unity's screen DPI, substituting 96 when Screen.dpi reports 0 because the device value
 * is unknown.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Dravinix {
    public static class ScreenUtils {

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float GetScreenDpi() 
        {
            var dpi = Screen.dpi;
            if(dpi == 0) {
                dpi = 96;
            }
            return dpi;
        }

    }
}
