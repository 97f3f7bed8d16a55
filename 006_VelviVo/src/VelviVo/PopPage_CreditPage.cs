/*
 * Scrolls a credits label up the screen over a fixed time, then hides the page. The label text is
 * picked once on creation by server region or channel and filled with the game version and current
 * year. Each showing starts a coroutine that builds the tween the first time and restarts it
 * afterwards, and shows the text once the start delay has passed.
 */
using System;
using System.Collections;
using DG.Tweening;
using UGUIBinding;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.GameFramework;
using GUIPage = VelviVo.AbstractPage;

namespace VelviVo {
  public class PopPage_CreditPage : GUIPage {
    public RectTransform      LabelTrans;
    /// <summary>
    /// Kept across showings so the tween can be restarted; OnKill sets it back to null.
    /// </summary>
    private Tween             _labelTweener = null;
    public   float            Delay         = 0f;
    public   float            Duration      = 20f;
    public   string           Label         {get { return this._privateLabelProperty.GetValue(); } set {this._privateLabelProperty.SetValue(value);}}
    public   float            TextAlpha     {get { return this._privateTextAlphaProperty.GetValue(); } set {this._privateTextAlphaProperty.SetValue(value);}}

    private readonly Property<string> _privateLabelProperty     = new Property<string>();
    private readonly FloatProperty    _privateTextAlphaProperty = new FloatProperty();

    public override void OnCreate() {
      // Hidden until Play has waited out Delay.
      TextAlpha = 0;
      var dateTime = DateTime.Now;
      
      if (GameConfig.Region == ServerRegion.China) {
        Label = LanguageManager.GetValue("CreditMsg_China", GameConfig.Version, dateTime.Year);
      } else if (GameConfigExtensions.IsSuperJoyChannel()) {
        Label = LanguageManager.GetValue("CreditMsg_OverG", GameConfig.Version, dateTime.Year);
      } else {
        Label = LanguageManager.GetValue("CreditMsg_International", GameConfig.Version, dateTime.Year);
      }
    }

    public override void OnBringIn() {
      this.StartCoroutine(this.Play());
    }

    private IEnumerator Play() {
      // Waits one frame so the canvas and label sizes are laid out before they are read.
      yield return Yielders.EndOfFrame;

      if (this._labelTweener == null) {
        var halfHeight = this.GetComponentInParent<Canvas>().GetComponent<RectTransform>().sizeDelta.y;
        // Travel covers the label's height plus the canvas height, e.g. 1200 + 1080 = 2280 units
        // over Duration 20 seconds, linear.
        var stepLength = this.LabelTrans.sizeDelta.y + halfHeight;
        // Auto-kill is on only in the editor; in a build the tween survives completing, so the
        // next showing takes the Restart branch.
        this._labelTweener = 
          DOTween.To(()=> 0f,(newValue) => this.UpdateValue(newValue),stepLength, this.Duration)
            .SetDelay(this.Delay).SetEase(Ease.Linear).SetAutoKill(Application.isEditor)
            .OnComplete(()=>this.Hide()).OnKill(()=>this._labelTweener = null);
      } else {
        // restart
        this._labelTweener.Restart();
      }
      yield return Yielders.GetWaitForSeconds(this.Delay);
      TextAlpha = 1;
    }
    

    /// <summary>
    /// Forcing the tween to end runs its OnComplete, which calls Hide.
    /// </summary>
    public override void OnDismiss(bool destroyed) {
      if (this._labelTweener != null && this._labelTweener.IsPlaying()) {
        this._labelTweener.Complete();
      }
    }

    private void UpdateValue(float newValue) {
      this.LabelTrans.anchoredPosition = new Vector2(0, newValue);
    }
  }
}
