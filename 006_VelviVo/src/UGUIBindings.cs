// The game's UI binding framework: the UGUI bindings that write bound values into Text, Image, RawImage and item lists (own code).
using System;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

public class UGUITextBinding : TextBinding
{
    public Text Label;

    /// <summary>
    /// OnValidate runs in the editor, where it fills an empty Label from the same GameObject. At
    /// runtime nothing fills it, and values are then ignored.
    /// </summary>
    protected override void OnValidate()
    {
        base.OnValidate();
        if (Label == null) Label = GetComponent<Text>();
    }

    protected override void ApplyNewValue(string newValue)
    {
        if (Label != null) Label.text = newValue;
    }
}

// The bound text names a sprite, loaded through SpriteLoader.
public class UGUIImageBinding : TextBinding
{
    /// <summary>
    /// Shared by every image binding. Until it is set, every value clears the image.
    /// </summary>
    public static Func<string, Sprite> SpriteLoader;

    public Image Image;
    public bool MakePixelPerfect = true;
    public Vector2 Scale = Vector2.one;

    protected override void OnValidate()
    {
        base.OnValidate();
        if (Image == null) Image = GetComponent<Image>();
    }

    protected override void ApplyNewValue(string newValue)
    {
        if (Image == null) return;
        // An empty value, a missing loader or a failed load gives no sprite. The Image is then
        // hidden rather than left showing the old sprite.
        Sprite sprite = string.IsNullOrEmpty(newValue) || SpriteLoader == null ? null : SpriteLoader(newValue);
        Image.sprite = sprite;
        Image.enabled = sprite != null;
        // Only Simple images are resized. Other image types keep the size from layout.
        if (sprite != null && MakePixelPerfect && Image.type == Image.Type.Simple) SetNativeSize(Image, Scale);
    }

    public void UpdateScale(float scale)
    {
        if (Image != null && Image.sprite != null && MakePixelPerfect) SetNativeSize(Image, Scale);
    }

    public static void SetNativeSize(Image image, Vector2 scale)
    {
        if (image == null) return;
        image.SetNativeSize();
        // Native size times Scale per axis: a 64×32 sprite with Scale (0.5, 2) ends up 32×64.
        image.rectTransform.sizeDelta = Vector2.Scale(image.rectTransform.sizeDelta, scale);
    }
}

// The bound text names a texture, loaded through TextureLoader and sized by TextureSizeLoader.
public class UGUIRawImageBinding : TextBinding
{
    public static Func<string, Texture> TextureLoader;
    public static Func<string, Vector2> TextureSizeLoader;

    public RawImage RawImage;
    public bool UseCustomSize;
    public Vector2 CustomSize;
    public Vector2 Scale = Vector2.one;

    protected override void OnValidate()
    {
        base.OnValidate();
        if (RawImage == null) RawImage = GetComponent<RawImage>();
    }

    protected override void ApplyNewValue(string newValue)
    {
        // Unlike the image binding, an empty value or failed load leaves the previous texture as
        // it is.
        if (RawImage == null || string.IsNullOrEmpty(newValue) || TextureLoader == null) return;
        Texture tex = TextureLoader(newValue);
        if (tex == null) return;
        RawImage.texture = tex;
        // CustomSize takes precedence over both the size loader and the texture's native size.
        if (UseCustomSize) { RawImage.rectTransform.sizeDelta = Vector2.Scale(CustomSize, Scale); return; }
        Vector2 size = TextureSizeLoader != null ? TextureSizeLoader(newValue) : Vector2.zero;
        // A zero size, or no size loader, falls back to the texture's native size.
        if (size != Vector2.zero) RawImage.rectTransform.sizeDelta = Vector2.Scale(size, Scale);
        else SetNativeSize(RawImage, Scale);
    }

    public static void SetNativeSize(RawImage image, Vector2 scale)
    {
        if (image == null) return;
        image.SetNativeSize();
        image.rectTransform.sizeDelta = Vector2.Scale(image.rectTransform.sizeDelta, scale);
    }
}

// Makes one item per collection element from ItemTemplate (a child, hidden, or a prefab) or from the prefab PrefabName
// (through PrefabLoader), under Container (default: this transform), and gives each item's ItemModelView its element.
public class UGUIItemCollectionBinding : ItemCollectionExtendBinding
{
    public static Func<string, GameObject> PrefabLoader;

    public GameObject ItemTemplate;
    public string PrefabName;
    public Transform Container;

    private readonly List<ItemModelView> _views = new List<ItemModelView>();

    public override void Awake()
    {
        base.Awake();
        if (Container == null) Container = transform;
        // A template under this binding is hidden so it is not shown as a stray item. Each clone
        // is activated after it is made.
        if (ItemTemplate != null && ItemTemplate.transform.IsChildOf(transform)) ItemTemplate.SetActive(false);
    }

    private GameObject Template
    {
        get
        {
            // The loaded prefab is cached in ItemTemplate, so PrefabLoader runs at most once while
            // it returns non-null.
            if (ItemTemplate == null && !string.IsNullOrEmpty(PrefabName) && PrefabLoader != null) ItemTemplate = PrefabLoader(PrefabName);
            return ItemTemplate;
        }
    }

    public override void OnItemInsert(int position, ItemContext item)
    {
        GameObject template = Template;
        if (template == null) { Debug.LogWarning("UGUIItemCollectionBinding: no item template on " + name, this); return; }
        GameObject go = Instantiate(template, Container != null ? Container : transform);
        go.name = template.name + "_" + position;
        go.SetActive(true);
        ItemModelView view = go.GetComponent<ItemModelView>();
        if (view == null) view = go.AddComponent<ItemModelView>();
        // An out-of-range position is clamped, so it prepends or appends instead of throwing.
        position = Mathf.Clamp(position, 0, _views.Count);
        _views.Insert(position, view);
        view.SetContext(item, position);
        Reorder(position);
    }

    public override void OnItemRemove(int position)
    {
        if (position < 0 || position >= _views.Count) return;
        ItemModelView view = _views[position];
        _views.RemoveAt(position);
        if (view != null) Destroy(view.gameObject);
        Reorder(position);
    }

    public override void OnItemsClear()
    {
        foreach (ItemModelView view in _views)
            if (view != null) Destroy(view.gameObject);
        _views.Clear();
    }

    private void Reorder(int from)
    {
        // When the template sits in Container, items start right after it. With the template at
        // sibling index 2, item 0 goes to index 3.
        int offset = ItemTemplate != null && ItemTemplate.transform.parent == Container ? ItemTemplate.transform.GetSiblingIndex() + 1 : 0;
        for (int i = from; i < _views.Count; i++)
        {
            // Destroyed views compare equal to null in Unity and are skipped.
            if (_views[i] == null) continue;
            _views[i].transform.SetSiblingIndex(offset + i);
            _views[i].Index = i;
        }
    }
}
