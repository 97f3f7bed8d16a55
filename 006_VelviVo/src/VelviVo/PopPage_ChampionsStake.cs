using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using DG.Tweening;
using Dravinix.Realtime;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Object = UnityEngine.Object;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Random = UnityEngine.Random;

namespace VelviVo
{
  public class PopPage_ChampionsStake : AbstractPage
  {
      Dravinix.ChampionsLeagueCfgItem cfgItem = null;
        List<string> subPages = new List<string>()
        {
            "PopPage_ChampionsRoundStake",
            "PopPage_ChampionsRankOneStake",
            "PopPage_ChampionsStakeRecord"
        };

        public string BtnText1 { get { return _privateBtnText1Property.GetValue(); } set { _privateBtnText1Property.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateBtnText1Property = new UIBinding.Property<string>();
        public string BtnText2 { get { return _privateBtnText2Property.GetValue(); } set { _privateBtnText2Property.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateBtnText2Property = new UIBinding.Property<string>();
        public string BtnText3 { get { return _privateBtnText3Property.GetValue(); } set { _privateBtnText3Property.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateBtnText3Property = new UIBinding.Property<string>();

        public int ActiveIndex { get { return _privateActiveIndexProperty.GetValue(); } set { _privateActiveIndexProperty.SetValue(value); } }
        private readonly UIBinding.Property<int> _privateActiveIndexProperty = new UIBinding.Property<int>();


        public bool BackVisible { get { return _privateBackVisibleProperty.GetValue(); } set { _privateBackVisibleProperty.SetValue(value); } }
        private readonly UIBinding.Property<bool> _privateBackVisibleProperty = new UIBinding.Property<bool>();
        public override void OnCreate()
        {
            BackVisible = false;
            BtnText1 = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("VictoryGuess"));
            BtnText2 = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ChampionGuess"));
            BtnText3 = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("GuessRecord"));
        }

        public override void OnBringIn()
        {
            cfgItem = Param.Get("cfgItem", (Dravinix.ChampionsLeagueCfgItem)null);
            OnTapBtn(new object[] { 0 });
        }

        public void OnTapBtn(object[] param)
        {
            ActiveIndex = (int)param[0];
            ShowTabPage(subPages[ActiveIndex], PageParam.Hash("cfgItem", cfgItem));
        }
    }
}
