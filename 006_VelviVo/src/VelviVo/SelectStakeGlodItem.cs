/*
 * Bound row model for one selectable gold amount. Selected, GoldIocn and CoinNum each wrap a
 * UIBinding property, and every setter passes false as the second SetValue argument, as the other
 * item classes here do. No further logic lives in this class.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using Dravinix;
using PageParam = System.Collections.Generic.KeyValuePair<string, object>;

namespace VelviVo
{
    public class SelectStakeGlodItem : UIBinding.ItemContext
    {
        public bool Selected
        {
            get { return _privateSelectedProperty.GetValue(); }
            set { _privateSelectedProperty.SetValue(value, false); }
        }

        public string GoldIocn
        {
            get { return _privateGoldIocnProperty.GetValue(); }
            set { _privateGoldIocnProperty.SetValue(value, false); }
        }

        public int CoinNum
        {
            get { return _privateCoinNumProperty.GetValue(); }
            set { _privateCoinNumProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateSelectedProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<string> _privateGoldIocnProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateCoinNumProperty = new UIBinding.Property<int>();
    }

}
