/*
 * Popup announcing the exclusive character unlocked with a plane. OnBringIn looks up the character
 * for the PlaneCode param, fills the quality, icon and name bindings, hides the tap tip and starts
 * a coroutine that waits 0.2 s and then builds the DOTween sequence. OnAminComplete reveals the
 * tip and fades in the tap text. Close taps are ignored until both steps have happened. Closing
 * also hides the tech upgrade popup when it is shown. After dismissal, the tech page plays its
 * unlock animation when it is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopPage_PlaneCharUnlocked : VelviVo.AbstractPage
{
    private readonly UIBinding.Property<string> _privateCharQualityBgProperty = new UIBinding.Property<string>();
    private readonly UIBinding.Property<string> _privateCharIconProperty = new UIBinding.Property<string>();
    private readonly UIBinding.Property<string> _privateCharQualityIconProperty = new UIBinding.Property<string>();
    private readonly UIBinding.Property<string> _privateCharNameProperty = new UIBinding.Property<string>();
    private readonly UIBinding.BoolProperty _privateShowTipProperty = new UIBinding.BoolProperty();
    public Text tapTxt;
    public DG.Tweening.DOTweenSequence dOTweenSequence;


    private string PlaneCode;

    /// <summary>
    /// Non-null while Create has not finished; OnTapClose uses it as its first gate.
    /// </summary>
    private Coroutine coroutine;
    
    public string CharQualityBg
    {
        get
        {
            return _privateCharQualityBgProperty.GetValue();
        }
        set
        {
            _privateCharQualityBgProperty.SetValue(value);
        }
    }
    
    public string CharIcon
    {
        get
        {
            return _privateCharIconProperty.GetValue();
        }
        set
        {
            _privateCharIconProperty.SetValue(value);
        }
    }
    
    public string CharQualityIcon
    {
        get
        {
            return _privateCharQualityIconProperty.GetValue();
        }
        set
        {
            _privateCharQualityIconProperty.SetValue(value);
        }
    }
    
    public string CharName
    {
        get
        {
            return _privateCharNameProperty.GetValue();
        }
        set
        {
            _privateCharNameProperty.SetValue(value);
        }
    }
    
    public bool ShowTip
    {
        get
        {
            return ((UIBinding.Property<bool>)_privateShowTipProperty).GetValue();
        }
        set
        {
            ((UIBinding.Property<bool>)_privateShowTipProperty).SetValue(value);
        }
    }
    
    public override void OnBringIn()
    {
        PlaneCode = Param["PlaneCode"] as string;
        var planeChar = Dravinix.CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneExclusiveChar(PlaneCode);
        CharQualityBg = Dravinix.UIDataUtils.GetPlaneCharQualityBg(planeChar.CharQuality);
        CharIcon = Dravinix.UIDataUtils.GetPlaneCharIcon(planeChar.CharTypeId);
        CharQualityIcon = Dravinix.UIDataUtils.GetPlaneCharQualityIcon(planeChar.CharQuality);
        CharName = Dravinix.UIDataUtils.GetPlaneCharName(planeChar.CharFullTypeId);
        ShowTip = false;
        // Create yields before doing anything, so it cannot clear this field before the assignment
        // stores it.
        coroutine = StartCoroutine(Create());
    }

    public override void OnCreate() {}

    public override void OnFinishDismiss(bool destroyed)
    {
        // Runs whether or not the page was destroyed.
        var existedPage = VelviVo.PageMgr.GetExistedPage("PopPage_TechPage") as VelviVo.PopPage_TechPage;
        if (existedPage != null && existedPage.Shown)
        {
            existedPage.ShowPlaneExclusiveCharUnlockedAni();
        }
    }

    public IEnumerator Create()
    {
        yield return Yielders.GetWaitForSeconds(0.2f);
        // The sequence is built only after the delay, and the field is then cleared so taps can
        // pass the first gate.
        dOTweenSequence.Create();
        coroutine = null;
    }

    protected override void OnTapClose()
    {
        // Taps during the opening delay are ignored.
        if (coroutine != null)
        {
            return;
        }
        // ShowTip becomes true only in OnAminComplete, so closing waits for that call.
        if (!ShowTip)
        {
            return;
        }
        Hide();

        // The upgrade popup is closed along with this one only when it exists and is shown.
        var popPage_TechUpgrade = VelviVo.PageMgr.GetExistedPage("PopPage_TechUpgrade") as VelviVo.PopPage_TechUpgrade;
        if (popPage_TechUpgrade != null && popPage_TechUpgrade.Shown)
        {
            popPage_TechUpgrade.Hide();
        }
    }

    public void OnAminComplete()
    {
        ShowTip = true;
        if (tapTxt != null)
        {
            // From makes the text start fully transparent and fade to its current alpha over 1 s.
            tapTxt.DOFade(0f, 1f).From();
        }
    }
}
