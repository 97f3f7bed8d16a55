/*
 * One-time startup hook: the first Init call attaches a Back component to the DontDestroy/Back
 * object and runs Loader.Init. Later calls return at once.
 */
using UnityEngine;

namespace Dravinix.Logic
{
    public static class HotupdateEntry
    {
        private static bool IsInited = false;
        public static void Init()
        {
            if (IsInited)
                return;
            IsInited = true;
            
            GameObject.Find("DontDestroy/Back").AddComponent<Back>();
            LoadRuntimeInitializeOnLoadMethod();
        }

        private static void LoadRuntimeInitializeOnLoadMethod()
        {
            Loader.Init();
        }
    }
}
