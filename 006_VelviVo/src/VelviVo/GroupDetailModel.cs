/*
 * A page model that holds only bindable state for a group-detail view, with no logic of its own.
 * Every public property forwards its reads and writes to a readonly UIBinding object, so the
 * values live in those binding objects and not in plain fields. Each binding field is created at
 * its declaration, which makes every property usable as soon as the constructor has handed the
 * page to the base model. Callers fill the title, background flag, territory fields, plane limit,
 * time text and item collection from outside.
 */
using Photon.Realtime;
using static Dravinix.BattleFlag;
using Dravinix.Realtime;
using Dravinix.Singleton;
using Dravinix.Aot;
using Dravinix.Realtime;
using Dravinix.Singleton;
using Photon.Realtime;
using UnityEngine;
using Dravinix.Base;
using Dravinix.Base.EF5;
using Dravinix.CfgData;

namespace VelviVo
{
    public class GroupDetailModel : AbstractModel
    {
        #region Binding

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        public bool BlackBG
        {
            get { return _privateBlackBGProperty.GetValue(); }
            set { _privateBlackBGProperty.SetValue(value); }
        }

        public string TerritoryIcon
        {
            get { return _privateTerritoryIconProperty.GetValue(); }
            set { _privateTerritoryIconProperty.SetValue(value); }
        }

        public bool IsTerritory
        {
            get { return _privateIsTerritoryProperty.GetValue(); }
            set { _privateIsTerritoryProperty.SetValue(value); }
        }

        public string TerritoryName
        {
            get { return _privateTerritoryNameProperty.GetValue(); }
            set { _privateTerritoryNameProperty.SetValue(value); }
        }

        public string PlaneLimit
        {
            get { return _privatePlaneLimitProperty.GetValue(); }
            set { _privatePlaneLimitProperty.SetValue(value); }
        }

        public string LeftTm
        {
            get { return _privateLeftTmProperty.GetValue(); }
            set { _privateLeftTmProperty.SetValue(value); }
        }

        /// <summary>
        /// Only a getter is offered. Callers change the contents of the single collection instance
        /// and never replace it.
        /// </summary>
        public UIBinding.Collection<GroupItem> ItemList
        {
            get { return _privateItemList; }
        }

        /// <summary>
        /// These fields are readonly, so each binding keeps the same identity for the whole life of
        /// the model.
        /// </summary>
        protected readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Collection<GroupItem> _privateItemList = new UIBinding.Collection<GroupItem>();
        protected readonly UIBinding.Property<string> _privateTerritoryIconProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.BoolProperty _privateIsTerritoryProperty = new UIBinding.BoolProperty();
        protected readonly UIBinding.Property<string> _privateTerritoryNameProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privatePlaneLimitProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.BoolProperty _privateBlackBGProperty = new UIBinding.BoolProperty();
        protected readonly UIBinding.Property<string> _privateLeftTmProperty = new UIBinding.Property<string>();
        #endregion

        #region override methods
        /// <summary>
        /// Only forwards the owning page to AbstractModel. All state comes from the field
        /// initializers above.
        /// </summary>
        public GroupDetailModel(AbstractPage page) : base(page)
        {
        }
        #endregion
    }
}
