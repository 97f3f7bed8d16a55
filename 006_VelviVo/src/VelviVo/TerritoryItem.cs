/*
 * Holds the bound display state of one map item: its position, scale and zone string, whether it
 * is occupied, and the occupying legion's avatar and name. Each public property reads and writes
 * through its own private UIBinding property object, using Vector3Property and BoolProperty for
 * the typed values. It has the same Postion, Scale and Zone members as PeripheryItem and adds the
 * occupancy and legion fields.
 */
using UnityEngine;
using UIBinding;
namespace VelviVo
{
    public class TerritoryItem : ItemContext, IAreaMpItem
    {
        private readonly Vector3Property _privatePostionProperty = new Vector3Property();
        private readonly BoolProperty _privateOccupyProperty = new BoolProperty();
        private readonly Property<string> _privateLegionAvatarProperty = new Property<string>();
        private readonly Property<string> _privateLegionNameProperty = new Property<string>();
        private readonly Property<string> _privateZoneProperty = new Property<string>();
        private readonly Vector3Property _privateScaleProperty = new Vector3Property();

        public Vector3 Postion { get { return _privatePostionProperty.GetValue(); } set { _privatePostionProperty.SetValue(value); } }
        /// <summary>
        /// Occupy, LegionAvatar and LegionName are set separately, and nothing in this class keeps
        /// them consistent with each other.
        /// </summary>
        public bool Occupy { get { return _privateOccupyProperty.GetValue(); } set { _privateOccupyProperty.SetValue(value); } }
        public string LegionAvatar
        {
            get { return _privateLegionAvatarProperty.GetValue(); }
            set { _privateLegionAvatarProperty.SetValue(value); }
        }
        public string LegionName
        {
            get { return _privateLegionNameProperty.GetValue(); }
            set { _privateLegionNameProperty.SetValue(value); }
        }
        public string Zone
        {
            get { return _privateZoneProperty.GetValue(); }
            set { _privateZoneProperty.SetValue(value); }
        }

        public Vector3 Scale
        {
            get { return _privateScaleProperty.GetValue(); }
            set { _privateScaleProperty.SetValue(value); }
        }
    }
}
