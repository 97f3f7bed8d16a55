/*
 * Switches a LayoutElement's six size settings between two stored sets whenever the bound boolean
 * changes. OnValidate, which Reset also calls, fills the LayoutElement from the same GameObject
 * when the field is empty, so it is found as soon as the component is added. ApplyNewValue then
 * copies either ActiveValue or DeactiveValue into it, field by field.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

public class ActiveLayoutElementValueBinding : BooleanBinding
{
    [System.Serializable]
    public class LayoutElementValue
    {
        /// <summary>
        /// Every field starts at -1. LayoutElement treats a negative value as unset, so that
        /// setting is left to other layout sources.
        /// </summary>
        public float MinWidth = -1;
        public float MinHeight = -1;
        public float PreferredWidth = -1;
        public float PreferredHeight = -1;
        public float FlexibleWidth = -1;
        public float FlexibleHeight = -1;
    }

    public LayoutElementValue ActiveValue;
    public LayoutElementValue DeactiveValue;

    [InspectorReadOnly]
    public LayoutElement LayoutElement;

    private void Reset()
    {
        OnValidate();
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if (LayoutElement == null)
        {
            LayoutElement = GetComponent<LayoutElement>();
        }
    }

    protected override void ApplyNewValue(bool newValue)
    {
        if (LayoutElement != null)
        {
            LayoutElement.minHeight = newValue ? ActiveValue.MinHeight : DeactiveValue.MinHeight;
            LayoutElement.minWidth = newValue ? ActiveValue.MinWidth : DeactiveValue.MinWidth;
            LayoutElement.preferredWidth = newValue ? ActiveValue.PreferredWidth : DeactiveValue.PreferredWidth;
            LayoutElement.preferredHeight = newValue ? ActiveValue.PreferredHeight : DeactiveValue.PreferredHeight;
            LayoutElement.flexibleWidth = newValue ? ActiveValue.FlexibleWidth : DeactiveValue.FlexibleWidth;
            LayoutElement.flexibleHeight = newValue ? ActiveValue.FlexibleHeight : DeactiveValue.FlexibleHeight;
        }
    }
}
