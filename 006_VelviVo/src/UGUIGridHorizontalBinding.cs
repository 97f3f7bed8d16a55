/*
 * Spreads a grid's cells evenly across this object's width for a bound count, adding template
 * copies when there are too few children. OnChange reads the count as a number. ApplyNewValue sets
 * the left padding and horizontal spacing from the width divided by the count.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
[DisallowMultipleComponent]
//horizontal
public class UGUIGridHorizontalBinding : SingleBinding
{
    private Property _property;
    private GridLayoutGroup _gridLayoutGroup;

    public GameObject template;
    private GridLayoutGroup GridLayoutGroup
    {
        get
        {
            return _gridLayoutGroup ?? (_gridLayoutGroup = GetComponent<GridLayoutGroup>());
        }
    }

    public override void OnChange(bool forceChange)
    {
        if (IgnoreChanges) return;

        ApplyNewValue((int)GetNumericValue(_property));
    }

    private void ApplyNewValue(int count)
    {
        if (GridLayoutGroup != null && count > 0 && template != null)
        {
            count = Mathf.Max(count, 1);

            // For example, width 400, count 4 and cell width 60 give a slot of 100, spacing of 40
            // and left padding of 70.
            float rectW_1 = GetComponent<RectTransform>().rect.width / count;

            float leftx = rectW_1 - GridLayoutGroup.cellSize.x / 2;
            float spacingx = rectW_1 - GridLayoutGroup.cellSize.x;
            // Adds copies until there are count children; extra children are never removed.
            for (int i = this.transform.childCount; i < count; i++)
            {
                var go = GameObject.Instantiate(template);
                go.transform.SetParent(this.transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;
            }

            // padding.left is an int, so the value is floored, and 70.5 becomes 70.
            GridLayoutGroup.padding.left = Mathf.FloorToInt(leftx);
            GridLayoutGroup.spacing = new Vector2(spacingx, 0);
            return;
        }
    }
}
