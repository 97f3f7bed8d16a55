/*
 * Declares four binding item contexts for a view's summary boxes, left-side buttons, top buttons
 * and task entries with reward lists. Each public property forwards get and set to its own private
 * readonly binding property object, built when the instance is created, so a getter reads that
 * object's current value. Beside the bound properties sit plain public fields such as ids, task
 * states and flags, which go through no binding object. PilotAcademyItem alone has behaviour:
 * SetUpRwdList turns a reward string or list into entries of its reward collection.
 */
#region +

namespace VelviVo
{
    #region PilotAcademySumBoxItem

    /// <summary>
    /// One summary box entry; boxId and state are plain fields kept next to the bound icon,
    /// received flag, point count, name, position, key and animation flag.
    /// </summary>
    public class PilotAcademySumBoxItem : UIBinding.ItemContext
    {
        public int boxId;
        public Dravinix.RewardTaskState state;

        public string BoxIcon
        {
            get { return _privateBoxIconProperty.GetValue(); }
            set { _privateBoxIconProperty.SetValue(value, false); }
        }

        public bool IsRecieved
        {
            get { return _privateIsRecievedProperty.GetValue(); }
            set { _privateIsRecievedProperty.SetValue(value, false); }
        }

        public int PointNum
        {
            get { return _privatePointNumProperty.GetValue(); }
            set { _privatePointNumProperty.SetValue(value, false); }
        }

        public string BoxName
        {
            get { return _privateBoxNameProperty.GetValue(); }
            set { _privateBoxNameProperty.SetValue(value, false); }
        }

        public UnityEngine.Vector3 Pos
        {
            get { return _privatePosProperty.GetValue(); }
            set { _privatePosProperty.SetValue(value, false); }
        }

        public int MarkKey
        {
            get { return _privateMarkKeyProperty.GetValue(); }
            set { _privateMarkKeyProperty.SetValue(value, false); }
        }

        public bool IsPlayAnimation
        {
            get { return _privateIsPlayAnimationProperty.GetValue(); }
            set { _privateIsPlayAnimationProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateBoxIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsRecievedProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.IntProperty _privatePointNumProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateBoxNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Vector3Property _privatePosProperty = new UIBinding.Vector3Property();
        private readonly UIBinding.IntProperty _privateMarkKeyProperty = new UIBinding.IntProperty();
        private readonly UIBinding.BoolProperty _privateIsPlayAnimationProperty = new UIBinding.BoolProperty();
    }
    #endregion

    #region PilotAcademyLeftBtn

    /// <summary>
    /// One left-side button entry: icon, name, text colour, selection state and key are bound,
    /// while isGratified is a plain field that sets no binding value.
    /// </summary>
    public class PilotAcademyLeftBtn : UIBinding.ItemContext
    {
        public string BtnIcon
        {
            get { return _privateBtnIconProperty.GetValue(); }
            set { _privateBtnIconProperty.SetValue(value, false); }
        }

        public string BtnName
        {
            get { return _privateBtnNameProperty.GetValue(); }
            set { _privateBtnNameProperty.SetValue(value, false); }
        }

        public UnityEngine.Color TextColor
        {
            get { return _privateTextColorProperty.GetValue(); }
            set { _privateTextColorProperty.SetValue(value, false); }
        }

        public bool IsSelect
        {
            get { return _privateIsSelectProperty.GetValue(); }
            set { _privateIsSelectProperty.SetValue(value, false); }
        }

        public int MarkKey
        {
            get { return _privateMarkKeyProperty.GetValue(); }
            set { _privateMarkKeyProperty.SetValue(value, false); }
        }

        public bool isGratified;

        private readonly UIBinding.Property<string> _privateBtnIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateBtnNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.ColorProperty _privateTextColorProperty = new UIBinding.ColorProperty();
        private readonly UIBinding.BoolProperty _privateIsSelectProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.IntProperty _privateMarkKeyProperty = new UIBinding.IntProperty();
    }
    #endregion

    #region TopBtn

    /// <summary>
    /// One top button entry with bound selection state, name and key, and no plain fields.
    /// </summary>
    public class PilotAcademyTopBtn : UIBinding.ItemContext
    {
        public bool IsSelect
        {
            get { return _privateIsSelectProperty.GetValue(); }
            set { _privateIsSelectProperty.SetValue(value, false); }
        }

        public string BtnName
        {
            get { return _privateBtnNameProperty.GetValue(); }
            set { _privateBtnNameProperty.SetValue(value, false); }
        }

        public int MarkKey
        {
            get { return _privateMarkKeyProperty.GetValue(); }
            set { _privateMarkKeyProperty.SetValue(value, false); }
        }

        private readonly UIBinding.BoolProperty _privateIsSelectProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateBtnNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateMarkKeyProperty = new UIBinding.IntProperty();
    }
    #endregion

    #region PilotAcademyItem

    /// <summary>
    /// One task entry: bound description, button look, progress values and all-received flag, plus
    /// its own reward collection; state, RecommendTaskItem, the recommend task type, combineId and
    /// taskType are plain fields.
    /// </summary>
    public class PilotAcademyItem : UIBinding.ItemContext
    {
        /// <summary>
        /// The collection object itself is fixed, being readonly; SetUpRwdList fills its entries in
        /// place rather than replacing it.
        /// </summary>
        public UIBinding.Collection<ActivityRewardModel> RwdList
        {
            get { return _privateRwdList; }
        }

        public string Des
        {
            get { return _privateDesProperty.GetValue(); }
            set { _privateDesProperty.SetValue(value, false); }
        }

        public string BtnIcon
        {
            get { return _privateBtnIconProperty.GetValue(); }
            set { _privateBtnIconProperty.SetValue(value, false); }
        }

        public UnityEngine.Color TextColor
        {
            get { return _privateTextColorProperty.GetValue(); }
            set { _privateTextColorProperty.SetValue(value, false); }
        }

        public string BtnText
        {
            get { return _privateBtnTextProperty.GetValue(); }
            set { _privateBtnTextProperty.SetValue(value, false); }
        }
        /// <summary>
        /// ProgressNum and ProgressStr are independent: setting one does not update the other, so
        /// callers set both.
        /// </summary>
        public float ProgressNum
        {
            get { return _privateProgressNumProperty.GetValue(); }
            set { _privateProgressNumProperty.SetValue(value, false); }
        }
        public string ProgressStr
        {
            get { return _privateProgressStrProperty.GetValue(); }
            set { _privateProgressStrProperty.SetValue(value, false); }
        }

        public bool AllReceive
        {
            get { return _privateAllReceiveProperty.GetValue(); }
            set { _privateAllReceiveProperty.SetValue(value, false); }
        }

        public Dravinix.RewardTaskState state;
        public Dravinix.RecommendTaskItem RecommendTaskItem;

        public int DravinixGameRecommendTaskType;

        public int combineId;
        public int taskType;

        public void SetUpRwdList(string rwdStr)
        {
            // A null or empty string returns at once, leaving any rewards already in the
            // collection as they were rather than clearing them.
            if (string.IsNullOrEmpty(rwdStr))
            {
                return;
            }

            // The parse result goes straight to the list overload, which reads its Count, so a
            // null result would throw there.
            var rwdArr = Dravinix.CfgDataUtils.ParseRewardList(rwdStr);
            SetUpRwdList(rwdArr);
        }

        /// <summary>
        /// Fills the reward collection from rwdArr by index: for three rewards, indices 0, 1 and 2
        /// are each fetched from the collection through GetItem and filled by the activity manager
        /// from the matching reward, then the trim helper receives the count 3 and the collection.
        /// A null rwdArr throws at rwdArr.Count.
        /// </summary>
        public void SetUpRwdList(System.Collections.Generic.List<Dravinix.RewardContentItem> rwdArr)
        {
            for (int i = 0; i < rwdArr.Count; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<ActivityRewardModel>(i, _privateRwdList);
                // Any return value is unused; the fetched item is passed in as the target to be
                // filled from rwdArr[i].
                Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.GetSingleActivityRewardModel(rwdArr[i], item);
            }

            // Runs after the loop so it is given the final reward count together with the
            // collection, letting entries beyond that count be handled; with an empty list the
            // loop does nothing and the count passed is 0.
            PageHepler.RemoveMoreoutItem(rwdArr.Count, _privateRwdList);
        }


        /// <summary>
        /// Created once per item and never reassigned; RwdList exposes this same instance.
        /// </summary>
        private readonly UIBinding.Collection<ActivityRewardModel> _privateRwdList = new UIBinding.Collection<ActivityRewardModel>();
        private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateBtnIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.ColorProperty _privateTextColorProperty = new UIBinding.ColorProperty();
        private readonly UIBinding.Property<string> _privateBtnTextProperty = new UIBinding.Property<string>();
        private readonly UIBinding.FloatProperty _privateProgressNumProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateAllReceiveProperty = new UIBinding.Property<bool>();
    }
    #endregion

}
#endregion
