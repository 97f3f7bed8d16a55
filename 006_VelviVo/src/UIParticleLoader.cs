/*
 * Puts a UI particle prefab under this object once, either from a direct reference or from a
 * loader path. It then applies sibling order, an optional scale and position, and a size.
 */
using UnityEngine;

public class UIParticleLoader : MonoBehaviour
{
    public GameObject Prefab;
    public string PrefabPath;
    public int SiblingIndex;
    public bool ResetScale;
    public bool ResetPos;
    public Vector3 Scale = Vector3.one;
    public Vector3 Position = Vector3.zero;
    public Vector2 SizeDelta;
    public bool LoadOnAwake = true;

    [InspectorReadOnly]
    public GameObject Go;

    /// <summary>
    /// With LoadOnAwake off, LoadPrefab must be called, for example through its inspector button.
    /// </summary>
    void Awake()
    {
        if (LoadOnAwake)
        {
            LoadPrefab();
        }
    }

    [InspectorButton]
    public GameObject LoadPrefab()
    {
        // Returns the existing instance if it is still alive; Unity's null check also treats a
        // destroyed object as missing, so the prefab can load again.
        if (Go == null)
        {
            // A direct Prefab reference wins over PrefabPath; the instance is named after
            // whichever was used.
            if(Prefab != null)
            {
                Go = Instantiate(Prefab, transform);
                Go.name = Prefab.name;

            }else if (!string.IsNullOrEmpty(PrefabPath))
            {
                Go = Instantiate(Loader.UIParticlePrefabLoader(PrefabPath), transform);
                Go.name = PrefabPath;
            }

            if (Go != null)
            {
                Go.transform.SetSiblingIndex(SiblingIndex);
                if (ResetScale)
                {
                    Go.transform.localScale = Scale;
                }

                if (ResetPos)
                {
                    Go.transform.localPosition = Position;
                }

                // A zero SizeDelta leaves the instance's size alone; a nonzero one needs a
                // RectTransform on the instance.
                if (SizeDelta != Vector2.zero)
                {
                    Go.GetComponent<RectTransform>().sizeDelta = SizeDelta;
                }
            }
        }

        return Go;
    }

    [InspectorButton]
    public void DestroyPrefab()
    {
        if (Go)
        {
            // DestroyImmediate also works in edit mode, where the inspector button can run.
            DestroyImmediate(Go);
        }
    }
}
