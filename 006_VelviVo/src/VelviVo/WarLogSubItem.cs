/*
 * Binds one entry inside a WarLogItem's SubList. It holds a moment string, a log type string and
 * the log text, each pushed to the view through its own property. LogTyp keeps the spelling used
 * in the bindings.
 */
using UnityEngine;
using VelviVo;
using Messegers;
using Dravinix;

namespace VelviVo
{
    public class WarLogSubItem : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string> _privateMomentProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLogTypProperty = new UIBinding.Property<string>();
        /// <summary>
        /// The log text, which sits apart from its type and moment.
        /// </summary>
        private readonly UIBinding.Property<string> _privateLogProperty = new UIBinding.Property<string>();

        public string Moment
        {
            get { return _privateMomentProperty.GetValue(); }
            set { _privateMomentProperty.SetValue(value, false); }
        }
        public string LogTyp
        {
            get { return _privateLogTypProperty.GetValue(); }
            set { _privateLogTypProperty.SetValue(value, false); }
        }
        public string Log
        {
            get { return _privateLogProperty.GetValue(); }
            set { _privateLogProperty.SetValue(value, false); }
        }
    }
}
