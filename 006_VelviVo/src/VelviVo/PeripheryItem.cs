/*
 * Holds a position, a scale and a zone string for one list item. Each value is kept in its own
 * UIBinding Property object and is read or written only through the matching public property. The
 * item has the same Postion, Scale and Zone members as TerritoryItem, but uses the generic
 * Property<Vector3> where TerritoryItem uses Vector3Property.
 */
using UnityEngine;
using UIBinding;

namespace VelviVo
{
    public class PeripheryItem : ItemContext, IAreaMpItem
    {
        private readonly Property<Vector3> _privatePostionProperty = new Property<Vector3>();
        private readonly Property<Vector3> _privateScaleProperty = new Property<Vector3>();
        private readonly Property<string> _privateZoneProperty = new Property<string>();

        public Vector3 Postion
        {
            get { return _privatePostionProperty.GetValue(); }
            set { _privatePostionProperty.SetValue(value); }
        }
        public Vector3 Scale
        {
            get { return _privateScaleProperty.GetValue(); }
            set { _privateScaleProperty.SetValue(value); }
        }
        public string Zone
        {
            get { return _privateZoneProperty.GetValue(); }
            set { _privateZoneProperty.SetValue(value); }
        }
    }
}
