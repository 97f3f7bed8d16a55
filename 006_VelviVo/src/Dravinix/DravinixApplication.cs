// The project's wrapper of Application for links and quitting (own code from the callers).
using UnityEngine;

namespace Dravinix
{
    public static class DravinixApplication
    {
        public static void OpenURL(string url)
        {
            if (string.IsNullOrEmpty(url)) return;
            Debug.Log("OpenURL " + url);
            Application.OpenURL(url);
        }

        public static void Quit() => Application.Quit();
    }
}
