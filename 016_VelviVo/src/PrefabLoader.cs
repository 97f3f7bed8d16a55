/*
 * Instantiates a UI prefab as a child of this object, from a direct reference or else from a path
 * resolved by the static UIPrefabLoader delegate, then applies a sibling index and optional
 * position, rotation, scale and size overrides. LoadPrefab runs on Awake when LoadOnAwake is set.
 * DestroyPrefab removes the instance only outside play mode.
 */
using System;
using UnityEngine;

public class PrefabLoader : MonoBehaviour
{
    public bool LoadOnAwake = true;
    public GameObject Prefab;
    public string PrefabPath;
    public int SiblingIndex;
    public bool ResetPos;
    public Vector3 Position = Vector3.zero;
    public bool ResetScale;
    public Vector3 Scale = Vector3.one;
    public Vector3 Rotation = Vector3.zero;
    public Vector2 SizeDelta = Vector2.zero;
    public bool ResetRotation;
    public static Func<string, GameObject> UIPrefabLoader;
    [InspectorReadOnly]
    public GameObject Go;

    private void Awake()
    {
        if (LoadOnAwake)
        {
            LoadPrefab();
        }
    }

    [InspectorButton]
    public void LoadPrefab()
    {
        // Go guards against loading twice: while it holds an instance, LoadPrefab does nothing.
        if (Go == null)
        {
            if (Prefab != null)
            {
                Go = Instantiate(Prefab, transform);
                Go.name = Prefab.name;
            }
            else if (!string.IsNullOrEmpty(PrefabPath))
            {
                Go = Instantiate(UIPrefabLoader(PrefabPath), transform);
                Go.name = PrefabPath;
            }
            if (Go != null)
            {
                Go.transform.SetSiblingIndex(SiblingIndex);
                if (ResetPos)
                {
                    Go.transform.localPosition = Position;
                }
                if (ResetRotation)
                {
                    Go.transform.localRotation = Quaternion.Euler(Rotation);
                }
                else
                {
                    // Without ResetRotation the rotation is still reset, to identity, instead of
                    // being left as the prefab's.
                    Go.transform.localRotation = Quaternion.identity;
                }
                if (ResetScale)
                {
                    Go.transform.localScale = Scale;
                }
                // A zero SizeDelta keeps the prefab's size; any other value requires the instance
                // to have a RectTransform.
                if (SizeDelta != Vector2.zero)
                {
                    Go.GetComponent<RectTransform>().sizeDelta = SizeDelta;
                }
            }
        }
    }

    [InspectorButton(InspectorDiplayMode.EditorOnly)]
    public void DestroyPrefab()
    {
        if (!Application.isPlaying)
        {
            if (Go != null)
            {
                DestroyImmediate(Go);
            }
        }
    }
}
