// The project's engine-platform checks (own code written from its callers: the account UI and the back key).
using UnityEngine;

namespace Dravinix.EngineCompatible
{
    public static class EngineCompatible
    {
        public static bool IsWebGLPlayer() => Application.platform == RuntimePlatform.WebGLPlayer;

        // A web or mini-game player has no app of its own to leave.
        public static bool BackButtonLeavesApp => !IsWebGLPlayer();
    }
}
