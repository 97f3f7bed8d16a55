/*
 * On Start, finds the first entry whose language matches the current language and either sets the
 * local position to its offset (direct) or adds the offset. If no entry matches, the position is
 * left unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalPosAdapter : MonoBehaviour {
    public List<LocalizePos> localize;
    public bool direct;


    void Start() {
        if (localize != null) {
            SystemLanguage language = LanguageManager.CurrentLanguage;
            for (int i = 0; i < localize.Count; i++) {
                if (localize[i].language != language) continue;
                if (direct) {
                    transform.localPosition = localize[i].offset;
                } else {
                    transform.localPosition += localize[i].offset;
                }

                break;
            }
        }
    }

    [System.Serializable]
    public class LocalizePos {
        public SystemLanguage language;
        public Vector3 offset;
    }
}
