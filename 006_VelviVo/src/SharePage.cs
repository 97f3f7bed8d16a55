/*
 * Page that shows a captured texture and shares it, granting a first-share reward. The reward
 * amount comes from config when the page is created. HasShared mirrors whether the profile's
 * SharedPlane flag is set, is forced true in the China mainland region, and is refreshed whenever
 * "UserProfileUpdate" fires while the page is enabled. ClickShare shares the texture (or, in the
 * editor, only shows a tip) and then runs the success path: first-share marking, analytics and a
 * server request.
 */
using UnityEngine;
using UnityEngine.UI;

public class SharePage : VelviVo.AbstractPage
{
    private string _localImagePath;
    private readonly UIBinding.BoolProperty _privateHasSharedProperty = new UIBinding.BoolProperty();
    private readonly UIBinding.IntProperty _privateCountProperty = new UIBinding.IntProperty();
    public RawImage RawImage;
    
    public bool HasShared
    {
        get
        {
            return ((UIBinding.Property<bool>)_privateHasSharedProperty).GetValue();
        }
        set
        {
            ((UIBinding.Property<bool>)_privateHasSharedProperty).SetValue(value);
        }
    }
    
    public int Count
    {
        get
        {
            return ((UIBinding.Property<int>)_privateCountProperty).GetValue();
        }
        set
        {
            ((UIBinding.Property<int>)_privateCountProperty).SetValue(value);
        }
    }
    
    public bool ClickedShare;
    
    public override void OnCreate()
    {
        Count = Dravinix.CfgDataCollection.GetMiscCfgData().FirstShareRwdDiamond;
    }

    private void OnEnable()
    {
        // OnBringIn doubles as the listener and rereads Param, so the texture is assigned again on
        // each profile update; OnDisable removes the same handler.
        Messenger.AddListener("UserProfileUpdate", OnBringIn);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("UserProfileUpdate", OnBringIn);
    }
    
    public override void OnBringIn()
    {
        // Any nonzero SharedPlane counts as already shared.
        HasShared = Dravinix.Singleton<Dravinix.UserProfile>.Inst.SharedPlane != 0;
        if (Dravinix.GameFramework.GameConfig.Region == Dravinix.GameFramework.ServerRegion.CHINA_MAINLAND)
        {
            //中国安卓版本审核原因，屏蔽分享奖励
            HasShared = true;
        }
        object value;
        // The texture entry is optional, and a value that is not a Texture2D sets the texture to
        // null.
        if (Param.TryGetValue("texture", out value))
        {
            RawImage.texture = (value as Texture2D);
        }
    }
    
    protected override void OnTapClose()
    {
        // The texture is dropped from Param and the RawImage before closing, so a later OnBringIn
        // from a profile update cannot restore it.
        if (Param.ContainsKey("texture"))
        {
            Param.Remove("texture");
        }
        RawImage.texture = null;
        base.OnTapClose();
    }
    
    public void ClickShare()
    {
        // The editor has no real share: a red tip is shown and the success path runs anyway.
        if (Application.isEditor)
        {
            Dravinix.MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create(LanguageManager.GetValue("PostSuccess"), Color.red);
            RequestAfterShareSucceess();
            return;
        }
        // Outside the editor, nothing happens when no texture is set.
        if (RawImage.texture != null)
        {
            Dravinix.ShareBinding.ShareImgTo(RawImage.texture as Texture2D);
            RequestAfterShareSucceess();
        }
    }

    private void RequestAfterShareSucceess()
    {
        // Only the first share sets the flag locally and reports the reward with Count; every
        // share logs GA_SharePlane and sends the request.
        if (Dravinix.Singleton<Dravinix.UserProfile>.Inst.SharedPlane == 0)
        {
            Dravinix.Singleton<Dravinix.UserProfile>.Inst.SharedPlane = 1;
            GA.GameAnalysis.Reward_FirstSharePlane(Count);
        }
        GA.GameAnalysis.GA_SharePlane();
        Client.BlockedRequest("SharedPlaneSuccess");
    }
}
