/*
 * Instantiates a prefab under this object the first time the bound boolean turns true, and
 * afterwards only shows or hides that one instance. LoadPrefab places the copy with the stored
 * position, rotation, scale, size and sibling index. It then replaces Perfab with the instance and
 * sets IsLoad, so later calls only toggle it active. The virtual overloads let subclasses load or
 * hide other LoadPrefab entries.
 */
using UIBinding;
using UnityEngine;

[System.Serializable]
public class LoadPrefab
{
    public GameObject Perfab;
    public Vector3 Position = Vector3.zero;
    public Quaternion Rotation = Quaternion.identity;
    public Vector3 Scale = Vector3.one;
    public Vector2 SizeDelta = Vector2.zero;
    public int SiblingIndex;
    public bool IsLoad{ get; set; }
}

public class UGUIGameObjectLoaderBinding : BooleanBinding
{
    public LoadPrefab prefab = new LoadPrefab();
    protected override void ApplyNewValue(bool newValue)
    {
        if(newValue)
        {
            LoadPrefab();
        }
        else
        {
            HidePrefab();
        }
    }

    protected virtual void HidePrefab()
    {
        HidePrefab(prefab);
    }

    protected virtual void LoadPrefab()
    {
        LoadPrefab(prefab);
    }

    protected GameObject LoadPrefab(LoadPrefab item)
    {
        if (!item.IsLoad)
        {
            var prefab = GameObject.Instantiate(item.Perfab, transform);
            prefab.name = item.Perfab.name;
            prefab.transform.SetSiblingIndex(item.SiblingIndex);
            (prefab.transform as RectTransform).anchoredPosition = item.Position;
            prefab.transform.localRotation = item.Rotation;
            prefab.transform.localScale = item.Scale;
            // A zero SizeDelta keeps the prefab's own size.
            if (item.SizeDelta != Vector2.zero)
            {
                (prefab.transform as RectTransform).sizeDelta = item.SizeDelta;
            }
            item.Perfab = prefab;
            prefab.SetActive(true);
            item.IsLoad = true;
        }
        else
        {
            item.Perfab.SetActive(true);
        }

        return item.Perfab;
    }

    protected void HidePrefab(LoadPrefab item)
    {
        if (item.IsLoad)
        {
            item.Perfab.SetActive(false);
        }
    }
}
