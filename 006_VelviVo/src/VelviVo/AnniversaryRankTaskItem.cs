/*
 * Bindable fields for one anniversary rank task row: reward amount and icon, description, button
 * text, numeric and text progress, task state and a score icon. Every public property reads and
 * writes a readonly protected holder, so subclasses share the same holder objects.
 */
namespace VelviVo
{
    public partial class AnniversaryRankTaskItem : UIBinding.ItemContext
    {
        protected readonly UIBinding.Property<int> _privateAmountProperty = new UIBinding.Property<int>();

        public int Amount
        {
            get => _privateAmountProperty.GetValue();
            set => _privateAmountProperty.SetValue(value);
        }

        protected readonly UIBinding.Property<string> _privateResIconProperty = new UIBinding.Property<string>();

        public string ResIcon
        {
            get => _privateResIconProperty.GetValue();
            set => _privateResIconProperty.SetValue(value);
        }

        protected readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();

        public string Des
        {
            get => _privateDesProperty.GetValue();
            set => _privateDesProperty.SetValue(value);
        }

        /// <summary>
        /// Caption of the claim button, whose tap behaviour depends on State.
        /// </summary>
        protected readonly UIBinding.Property<string> _privateBtnTextProperty = new UIBinding.Property<string>();

        public string BtnText
        {
            get => _privateBtnTextProperty.GetValue();
            set => _privateBtnTextProperty.SetValue(value);
        }

        /// <summary>
        /// Progress held as a double, separate from the ProgressStr text shown alongside it.
        /// </summary>
        protected readonly UIBinding.Property<double> _privateProgressNumProperty = new UIBinding.Property<double>();

        public double ProgressNum
        {
            get => _privateProgressNumProperty.GetValue();
            set => _privateProgressNumProperty.SetValue(value);
        }

        protected readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();

        public string ProgressStr
        {
            get => _privateProgressStrProperty.GetValue();
            set => _privateProgressStrProperty.SetValue(value);
        }

        /// <summary>
        /// Holds a RewardTaskState value as an int; the TaskState property casts in both
        /// directions.
        /// </summary>
        protected readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();

        public int State
        {
            get => _privateStateProperty.GetValue();
            set => _privateStateProperty.SetValue(value);
        }

        protected readonly UIBinding.Property<string> _privateIconScoreProperty = new UIBinding.Property<string>();

        public string IconScore
        {
            get => _privateIconScoreProperty.GetValue();
            set => _privateIconScoreProperty.SetValue(value);
        }
    }
}
