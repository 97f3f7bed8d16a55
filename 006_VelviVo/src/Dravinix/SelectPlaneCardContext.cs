/*
 * Card item for one plane in a selection list, with its display values held in UIBinding
 * properties. The plane code is stored outside the bindings through SetPlaneCode. SetSelectedNum
 * turns a selection order into the Selected flag and a numbered label. It uses the same convention
 * as PlaneSortUtils, where 0 or less means not selected.
 */
using UIBinding;

namespace Dravinix
{
    public class SelectPlaneCardContext : ItemContext
    {
        #region 界面属性
        /// <summary>
        /// Each public property below forwards to one of these private binding properties, which
        /// are the only storage for the card's displayed values.
        /// </summary>
        private readonly Property<string> _privatePlaneSpriteProperty = new Property<string>();
        private readonly Property<string> _privateCategorySpriteProperty = new Property<string>();
        private readonly Property<string> _privateLevelSpriteProperty = new Property<string>();

        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        private readonly Property<string> _privateSelectedNumProperty = new Property<string>();
        
        /// <summary>
        /// Integer and boolean bindings. Within this class, only Selected is written by a method,
        /// SetSelectedNum, while the other flags are set from outside.
        /// </summary>
        private readonly IntProperty _privatePlaneLevelProperty = new IntProperty();
        private readonly IntProperty _privatePlaneScoreProperty = new IntProperty();
        private readonly BoolProperty _privateSelectedProperty = new BoolProperty();
        private readonly BoolProperty _privateCantSelectProperty = new BoolProperty();
        private readonly BoolProperty _privateIsOtherUsedProperty = new BoolProperty();
        private readonly BoolProperty _privateIsDefenseHangarProperty = new BoolProperty();
        
        public string PlaneSprite
        {
            get
            {
                return this._privatePlaneSpriteProperty.GetValue();
            }

            set
            {
                this._privatePlaneSpriteProperty.SetValue(value);
            }
        }

        public string CategorySprite
        {
            get
            {
                return this._privateCategorySpriteProperty.GetValue();
            }

            set
            {
                this._privateCategorySpriteProperty.SetValue(value);
            }
        }
        
        public string LevelSprite
        {
            get
            {
                return this._privateLevelSpriteProperty.GetValue();
            }

            set
            {
                this._privateLevelSpriteProperty.SetValue(value);
            }
        }

        public string PlaneName
        {
            get
            {
                return this._privatePlaneNameProperty.GetValue();
            }

            set
            {
                this._privatePlaneNameProperty.SetValue(value);
            }
        }
        
        public string SelectedNum
        {
            get
            {
                return this._privateSelectedNumProperty.GetValue();
            }

            set
            {
                this._privateSelectedNumProperty.SetValue(value);
            }
        }
        
        public int PlaneLevel
        {
            get
            {
                return this._privatePlaneLevelProperty.GetValue();
            }

            set
            {
                this._privatePlaneLevelProperty.SetValue(value);
            }

        }

        public int PlaneScore
        {
            get
            {
                return this._privatePlaneScoreProperty.GetValue();
            }

            set
            {
                this._privatePlaneScoreProperty.SetValue(value);
            }
        }

        /// <summary>
        /// SetSelectedNum sets this to true exactly when the last selection number it received was
        /// positive.
        /// </summary>
        public bool Selected
        {
            get
            {
                return this._privateSelectedProperty.GetValue();
            }

            set
            {
                this._privateSelectedProperty.SetValue(value);
            }
        }
        
        /// <summary>
        /// CantSelect, IsOtherUsed and IsDefenseHangar are only stored here, and none of this
        /// class's methods sets them.
        /// </summary>
        public bool CantSelect
        {
            get
            {
                return this._privateCantSelectProperty.GetValue();
            }

            set
            {
                this._privateCantSelectProperty.SetValue(value);
            }
        }        

        public bool IsOtherUsed
        {
            get
            {
                return this._privateIsOtherUsedProperty.GetValue();
            }

            set
            {
                this._privateIsOtherUsedProperty.SetValue(value);
            }
        }
        
        public bool IsDefenseHangar
        {
            get
            {
                return this._privateIsDefenseHangarProperty.GetValue();
            }

            set
            {
                this._privateIsDefenseHangarProperty.SetValue(value);
            }
        }

        #endregion

        /// <summary>
        /// Identifies the plane this card shows. It is not a binding property and is written only
        /// through SetPlaneCode.
        /// </summary>
        public string PlaneCode { get; private set; }

        public void SetPlaneCode(string planeCode)
        {
            this.PlaneCode = planeCode;
        }

        public void SetSelectedNum(int selectedNum)
        {
            // A zero or negative number clears only Selected, and SelectedNum keeps its previous
            // text.
            if (selectedNum <= 0)
            {
                this.Selected = false;
            }
            else
            {
                // Example: 3 gives the label "No.3".
                this.SelectedNum = $"No.{selectedNum}";
                this.Selected = true;
            }
        }
    }
}
