/*
 * Declares the bound values of the storage purchase popup. Every value except Title and CurVal is
 * rewritten together by DisplayResCost, so each tap on the counter updates them all at once.
 */
namespace VelviVo
{
    using UnityEngine;
    using UnityEngine.UI;
    using UIBinding;

    [EnumGenerator]
    [BindClass("PopPage_AddEquipRep")]
    public partial class PopPage_AddEquipRep : AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        /// <summary>
        /// Mirrors the private unit counter curNum that OnTapChuckChange changes.
        /// </summary>
        public int ChuckNum
        {
            get => _privateChuckNumProperty.GetValue();
            set => _privateChuckNumProperty.SetValue(value);
        }
        /// <summary>
        /// True when the counter has reached the remaining room; OnTapChuckChange reads it to block
        /// increases.
        /// </summary>
        public bool IsMax
        {
            get => _privateIsMaxProperty.GetValue();
            set => _privateIsMaxProperty.SetValue(value);
        }
        /// <summary>
        /// True when the counter is at its lower bound of 1.
        /// </summary>
        public bool IsMin
        {
            get => _privateIsMinProperty.GetValue();
            set => _privateIsMinProperty.SetValue(value);
        }
        public string CostIcon
        {
            get => _privateCostIconProperty.GetValue();
            set => _privateCostIconProperty.SetValue(value);
        }
        /// <summary>
        /// Diamonds to pay, passed to the purchase workflow by OnTapPurchase.
        /// </summary>
        public int CostValue
        {
            get => _privateCostValueProperty.GetValue();
            set => _privateCostValueProperty.SetValue(value);
        }
        /// <summary>
        /// Whether the player holds CostValue of the cost type, rechecked on each counter change.
        /// </summary>
        public bool IsEnough
        {
            get => _privateIsEnoughProperty.GetValue();
            set => _privateIsEnoughProperty.SetValue(value);
        }
        /// <summary>
        /// Storage in use when the page was freshly opened; NewVal adds the chosen units to it.
        /// </summary>
        public int CurVal
        {
            get => _privateCurValProperty.GetValue();
            set => _privateCurValProperty.SetValue(value);
        }
        public int NewVal
        {
            get => _privateNewValProperty.GetValue();
            set => _privateNewValProperty.SetValue(value);
        }


        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly IntProperty _privateChuckNumProperty = new IntProperty();
        private readonly BoolProperty _privateIsMaxProperty = new BoolProperty();
        private readonly BoolProperty _privateIsMinProperty = new BoolProperty();
        private readonly Property<string> _privateCostIconProperty = new Property<string>();
        private readonly IntProperty _privateCostValueProperty = new IntProperty();
        private readonly BoolProperty _privateIsEnoughProperty = new BoolProperty();
        private readonly IntProperty _privateCurValProperty = new IntProperty();
        private readonly IntProperty _privateNewValProperty = new IntProperty();

    }
}
