/*
 * Popup for a plane that unlocks at a player level. It shows the plane's icon, quality and name,
 * the required-level text, and the player's current level and exp progress. Values from Param are
 * read only on a fresh show and kept in Config across returns. Map finger input is ignored while
 * the page is up and restored in OnDismiss. OnTapCheck hides this page, opens the plane info page
 * with the view flag off and logs an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using VelviVo;

public class PopPage_UnlockPlane : VelviVo.AbstractPage
{
    private readonly UIBinding.Property<string> _privatePlaneQualityProperty = new UIBinding.Property<string>();
    private readonly UIBinding.Property<string> _privateIconPlaneProperty = new UIBinding.Property<string>();
    private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
    private readonly UIBinding.Property<string> _privateUnlockDescProperty = new UIBinding.Property<string>();
    private readonly UIBinding.Property<int> _privateLevelProperty = new UIBinding.Property<int>();
    private readonly UIBinding.Property<float> _privateExpProgressProperty = new UIBinding.Property<float>();
    private readonly UIBinding.BoolProperty _privateIsAlreadyUnlockProperty = new UIBinding.BoolProperty();

    public string PlaneQuality
    {
        get
        {
            return _privatePlaneQualityProperty.GetValue();
        }
        set
        {
            _privatePlaneQualityProperty.SetValue(value);
        }
    }

    public string IconPlane
    {
        get
        {
            return _privateIconPlaneProperty.GetValue();
        }
        set
        {
            _privateIconPlaneProperty.SetValue(value);
        }
    }

    public string PlaneName
    {
        get
        {
            return _privatePlaneNameProperty.GetValue();
        }
        set
        {
            _privatePlaneNameProperty.SetValue(value);
        }
    }
    
    public string UnlockDesc
    {
        get
        {
            return _privateUnlockDescProperty.GetValue();
        }
        set
        {
            _privateUnlockDescProperty.SetValue(value);
        }
    }
    
    public int Level
    {
        get
        {
            return _privateLevelProperty.GetValue();
        }
        set
        {
            _privateLevelProperty.SetValue(value);
        }
    }
    
    public float ExpProgress
    {
        get
        {
            return _privateExpProgressProperty.GetValue();
        }
        set
        {
            _privateExpProgressProperty.SetValue(value);
        }
    }
    
    public bool IsAlreadyUnlock
    {
        get
        {
            return ((UIBinding.Property<bool>)_privateIsAlreadyUnlockProperty).GetValue();
        }
        set
        {
            ((UIBinding.Property<bool>)_privateIsAlreadyUnlockProperty).SetValue(value);
        }
    }

    /// <summary>
    /// Holds the plane between a fresh show and later returns, since Param is read only on a fresh
    /// show.
    /// </summary>
    private Dravinix.PlaneEtcInfo Config { get; set; }


    public override void OnBringIn()
    {
        // On a return, the Config and IsAlreadyUnlock stored by the earlier show are reused, so
        // the first show must have had a "Plane" entry.
        if (!IsReturning)
        {
            Config = Param.TryPopGet<Dravinix.PlaneEtcInfo>("Plane", null);
            IsAlreadyUnlock = Param.TryPopGet<bool>("IsAlreadyUnlock", false);
        }

        // Config must be non-null from here on; the "Plane" default is null.
        IconPlane = Dravinix.UIDataUtils.GetPlaneTexturePath(Config.ID);
        // The quality sprite name is "Icon_" followed by the category, for example "Icon_3" for
        // category 3.
        PlaneQuality = string.Format("Icon_{0}", Config.Category);
        PlaneName = Dravinix.LocalizeUtils.GetPlaneName(Config.ID);
        
        Level = Dravinix.Singleton<Dravinix.UserProfile>.Inst.Level;
        ExpProgress = Dravinix.Singleton<Dravinix.UserProfile>.Inst.ExpProgress;
        // The unlock argument is highlighted and placed into the PlayerLevelReach text.
        UnlockDesc = LanguageManager.GetValue("PlayerLevelReach", Dravinix.LocalizeUtils.FormatStringHighlight(Config.UnlockArg));
        // Paired with IgnoreFinger(false) in OnDismiss.
        VelviVo.UGUIMapController.IgnoreFinger(true);
    }

    public override void OnCreate(){}

    public void OnTapCheck()
    {
        Hide();
        
        // This page is hidden first, then the info page opens for the same plane with IsViewMode
        // false.
        VelviVo.PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash("planeCode", Config.ID, "IsViewMode", false));
        GA.GameAnalysis.GA_ViewLockPlane(Config.ID);
    }

    public override void OnDismiss(bool destroyed)
    {
        VelviVo.UGUIMapController.IgnoreFinger(false);
    }
}
