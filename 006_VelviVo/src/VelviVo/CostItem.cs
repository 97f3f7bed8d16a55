/*
 * Price and product view models for the store pages, built on bindable property objects that the
 * UI reads. CostItem turns a ResCost into an icon name, a number string, a white or red color
 * based on whether the player can afford it, and two visibility flags. BaseStoreItem and
 * BaseCostModel each own one CostItem and refresh it in place through SetUp instead of replacing
 * it. BaseIAPItem fills its name and price text from an IAPProduct. GetOrAddItem lets pages reuse
 * collection entries by index and grow the collection when it runs short.
 */
using UIBinding;
using Dravinix;
using UnityEngine;

namespace VelviVo
{
    public class CostItem : Context
    {
        /// <summary>
        /// Both ways of setting this (the constructor and Refresh(cost)) call Refresh right after,
        /// so the bound properties match the last cost given.
        /// </summary>
        private ResCost m_Cost;

        public ResCost Cost => m_Cost;

        public readonly Property<string> _privateCostIconProperty = new Property<string>();

        public readonly Property<string> _privateCostValueProperty = new Property<string>();

        public readonly ColorProperty _privateCostColorProperty = new ColorProperty();

        public readonly BoolProperty _privateCostIconActiveProperty = new BoolProperty();

        public readonly BoolProperty _privateCostActiveProperty = new BoolProperty();

        public CostItem(ResCost cost)
        {
            m_Cost = cost;
            // Fills the three display values at once; the two active flags are left untouched
            // until SetIconActive is called.
            Refresh();
        }

        public CostItem(string costType, int value) : this(new ResCost(costType, value))
        {
        }

        /// <summary>
        /// Zero "gold" is the default price used by the field initializers in BaseStoreItem and
        /// BaseCostModel, so Price starts out non-null.
        /// </summary>
        public CostItem() : this(new ResCost("gold", 0))
        {
        }

        public void Refresh(ResCost cost)
        {
            m_Cost = cost;
            Refresh();
        }

        /// <summary>
        /// Color is white when ResHelper.IsResEnough reports enough resources, else red. Overrides
        /// written to CostValue or CostColor afterwards, as MarketItem does for free items, are
        /// replaced on the next Refresh.
        /// </summary>
        public void Refresh()
        {
            CostIcon = UIDataUtils.GetCostSprite(m_Cost.CostType);
            CostValue = m_Cost.CostValue.ToString();
            CostColor = ResHelper.IsResEnough(m_Cost) ? UIDataUtils.WHITE_TXT_COLOR : UIDataUtils.RED_TXT_COLOR;
        }

        /// <summary>
        /// Sets both flags to the same value, so icon and cost block show or hide together; to hide
        /// only the icon, set CostIconActive alone afterwards.
        /// </summary>
        public void SetIconActive(bool enable = true)
        {
            CostIconActive = enable;
            CostActive = enable;
        }

        public string CostIcon
        {
            get { return _privateCostIconProperty.GetValue(); }
            set { _privateCostIconProperty.SetValue(value); }
        }

        public string CostValue
        {
            get { return _privateCostValueProperty.GetValue(); }
            set { _privateCostValueProperty.SetValue(value); }
        }

        public Color CostColor
        {
            get { return _privateCostColorProperty.GetValue(); }
            set { _privateCostColorProperty.SetValue(value); }
        }

        public bool CostIconActive
        {
            get { return _privateCostIconActiveProperty.GetValue(); }
            set { _privateCostIconActiveProperty.SetValue(value); }
        }

        public bool CostActive
        {
            get { return _privateCostActiveProperty.GetValue(); }
            set { _privateCostActiveProperty.SetValue(value); }
        }
    }

    public class BaseStoreItem : ItemContext
    {
        //通用商品模型基类
        public readonly Property<string> _privateItemNameProperty = new Property<string>();

        public string ItemName
        {
            get { return _privateItemNameProperty.GetValue(); }
            set { _privateItemNameProperty.SetValue(value); }
        }

        public readonly Property<string> _privateItemIconProperty = new Property<string>();

        public string ItemIcon
        {
            get { return _privateItemIconProperty.GetValue(); }
            set { _privateItemIconProperty.SetValue(value); }
        }

        public readonly IntProperty _privateItemAmountProperty = new IntProperty();

        public int ItemAmount
        {
            get { return _privateItemAmountProperty.GetValue(); }
            set { _privateItemAmountProperty.SetValue(value); }
        }

        private CostItem m_Price = new CostItem();

        public CostItem Price
        {
            get { return m_Price; }
            set { m_Price = value; }
        }

        /// <summary>
        /// A null cost keeps the old ResCost and only recomputes text and color, for example after
        /// the player's resources change. A new CostItem is built only when Price itself is null.
        /// Visibility is set last, so every path ends with both flags equal to enable.
        /// </summary>
        protected void SetUp(ResCost cost, bool enable = true)
        {
            if (Price == null)
            {
                if (cost == null)
                {
                    Price = new CostItem();
                }
                else
                {
                    Price = new CostItem(cost);
                }
            }
            else
            {
                if (cost == null)
                {
                    Price.Refresh();
                }
                else
                {
                    Price.Refresh(cost);
                }
            }

            Price.SetIconActive(enable);
        }

        protected void SetUp(string costType, int value, bool enable = true)
        {
            // Wrapping the pair in a new ResCost means this overload never reaches the null-cost
            // branch.
            SetUp(new ResCost(costType, value), enable);
        }
    }

    public abstract class BaseCostModel : AbstractModel
    {
        private CostItem m_Price = new CostItem();

        protected BaseCostModel(AbstractPage page) : base(page)
        {
        }

        public CostItem Price
        {
            get => m_Price;
            set => m_Price = value;
        }

        /// <summary>
        /// Same null handling as BaseStoreItem.SetUp, but the visibility flags are left as they
        /// are.
        /// </summary>
        public void SetUp(ResCost cost)
        {
            if (Price == null)
            {
                if (cost == null)
                {
                    Price = new CostItem();
                    return;
                }

                Price = new CostItem(cost);
                return;
            }

            if (cost == null)
            {
                Price.Refresh();
                return;
            }

            Price.Refresh(cost);
        }

        public void SetUp(string costType, int value)
        {
            SetUp(new ResCost(costType, value));
        }
    }

    public class BaseIAPItem : ItemContext
    {
        protected IAPProduct iapProduct;

        public readonly Property<string> _privatePriceProperty = new Property<string>();

        public string Price
        {
            get { return _privatePriceProperty.GetValue(); }
            set { _privatePriceProperty.SetValue(value); }
        }

        public readonly Property<string> _privateNameProperty = new Property<string>();

        public string Name
        {
            get { return _privateNameProperty.GetValue(); }
            set { _privateNameProperty.SetValue(value); }
        }

        public readonly Property<string> _privateIconProperty = new Property<string>();

        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }

        /// <summary>
        /// Name is localized from the product's PrimaryKey and Price is the product's own price
        /// text; Icon is not set here.
        /// </summary>
        protected void SetUp(IAPProduct iapProduct)
        {
            this.iapProduct = iapProduct;
            SetUp();
        }

        private void SetUp()
        {
            Name = LocalizeUtils.GetIAPName(iapProduct.PrimaryKey);
            Price = iapProduct.Price;
        }
    }
    

    public static class CollectEx
    {
        /// <summary>
        /// Returns the entry at index if the collection already has it, else creates one with new
        /// T() and appends it. The append goes to the end, so callers walk indices upward from 0.
        /// For example, with Count 3, index 3 appends the fourth entry.
        /// </summary>
        public static T GetOrAddItem<T>(this Collection<T> collection, int index) where T : ItemContext, new()
        {
            T retItem = default(T);

            if (collection.Count > index)
            {
                retItem = collection.GetItem(index);
            }
            else
            {
                retItem = new T();
                collection.Add(retItem);
            }

            return retItem;
        }
    }
}
