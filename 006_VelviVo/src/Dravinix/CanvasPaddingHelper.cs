// The game's own notch check for UI padding: a screen whose safe area is narrower than the screen has a fringe (notch).
using UnityEngine;

namespace Dravinix
{
    public static class CanvasPaddingHelper
    {
        public static bool IsFringeScreen => Screen.safeArea.width < Screen.width;
    }
}
