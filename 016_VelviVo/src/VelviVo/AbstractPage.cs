/*
 * Runs the lifecycle of a UI page. Show merges parameters in, then either refreshes a page that is
 * already shown or, on first show, builds its tweens, activates it and runs bring-in. Hide runs
 * dismiss, and the GameObject is deactivated when dismiss finishes. Bring-in and dismiss each play
 * an optional DOTween sequence joined from child PageTweener components. Each Finish step runs
 * when its sequence completes, or at once when no tween plays, and the BringIning and Dismissing
 * flags let it act once per cycle. Tab pages hang off a parent page and are hidden before it. The
 * generic subclass creates a model of type T and binds it to the page's RootModelView.
 */
using System;
using DG.Tweening;
using Dravinix;
using UIBinding;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace VelviVo
{
    public abstract class AbstractPage : MonoBehaviourContext
    {
        /// <summary>
        /// Filled lazily by View from the same GameObject; View logs an error and returns null when
        /// there is none.
        /// </summary>
        public RootModelView _view;

        protected RootModelView View
        {
            get
            {
                if (_view == null)
                {
                    _view = GetComponent<RootModelView>();
                    if (_view == null)
                    {
                        Debug.LogError("RootModelView not exit");
                    }
                }

                return _view;
            }
        }
        
        [NonSerialized]
        public PageType PageType;

        [NonSerialized]
        public string PageName;

        public Transform ChildrenPageParent;

        [NonSerialized] 
        public AbstractPage ParentPage;
        
        /// <summary>
        /// Starts empty so the Length check in InitTweenSequence works before Init has run.
        /// </summary>
        private PageTweener[] _tweens = new PageTweener[] {};
        private bool _inited;

        /// <summary>
        /// Kept across shows; each Show merges new keys into it instead of replacing it.
        /// </summary>
        public PageParam Param = new PageParam();

        #region 页面出入动画参数

        /// <summary>
        /// Set before bring-in starts and cleared only in FinishDismiss, so a page still playing
        /// its dismiss tween counts as shown.
        /// </summary>
        [NonSerialized] public bool Shown;

        [Header("动画参数")]
        public bool IgnoreTimeScale = true;

        //显示/隐藏时的动画通过 allow_ 标记是否播放
        public bool allowTweenOnBring = true;
        /// <summary>
        /// When a flag is false, its sequence is skipped and the matching Finish step runs at once;
        /// HideNow uses this for dismiss.
        /// </summary>
        public bool allowTweenOnDismiss = true;

        #endregion

        /// <summary>
        /// Binds the page itself as the view's context; the generic subclass overrides this to bind
        /// its model instead.
        /// </summary>
        protected virtual void Awake()
        {
            if (View != null)
            {
                View.SetContext(this, false);
            }
        }

        #region 页面生成、显示、刷新逻辑

        /// <summary>
        /// Runs once per component: the child tweeners are gathered and sequenced before OnCreate
        /// is called.
        /// </summary>
        private void Init()
        {
            if (!_inited)
            {
                _tweens = GetComponentsInChildren<PageTweener>();
                InitTweenSequence();
                OnCreate();
                _inited = true;
            }
        }

        public abstract void OnCreate();

        #region 页面动画

        /// <summary>
        /// Both sequences stay null when the page has no PageTweener children.
        /// </summary>
        [Space]
        private Sequence _bringInSequence;
        private Sequence _dismissSequence;

        public static bool ShowLog = false;

        protected bool IsReturning = false;

        /// <summary>
        /// Sequences are paused at creation and never auto-killed, so Restart can replay them on
        /// every show. OnKill clears the field, so later null checks see no sequence.
        /// </summary>
        private void InitTweenSequence()
        {
            _bringInSequence = null;
            _dismissSequence = null;

            if (_tweens.Length == 0)
            {
                return;
            }
            _bringInSequence =
                DOTween.Sequence()
                          .SetUpdate(IgnoreTimeScale)
                          .OnComplete(FinishBringIn)
                          .SetAutoKill(false)
                          .OnKill(() =>
                          {
                              _bringInSequence = null;
                          })
                          .Pause();
            _dismissSequence =
                DOTween.Sequence()
                          .SetUpdate(IgnoreTimeScale)
                          .OnComplete(() => { FinishDismiss(false); })
                          .SetAutoKill(false)
                    .OnKill(() =>
                             {
                                 _dismissSequence = null;
                             })
                          .Pause();

            foreach (var fx in _tweens)
            {
                // Join runs all child tweens in parallel, and each sequence completes when its
                // longest tween does.
                if(fx.ForwardTweener != null)
                    _bringInSequence.Join(fx.ForwardTweener);
                if(fx.ReverseTweener != null)
                    _dismissSequence.Join(fx.ReverseTweener);
            }
        }
        
        /// <summary>
        /// Null-valued keys are stripped after the merge. A page that is already shown only gets
        /// OnRefresh, with no bring-in or tween.
        /// </summary>
        public void Show(string pageName, PageType pageType, PageParam param)
        {
            if (ShowLog)
            {
                Debug.LogFormat("ShowPage [{0}]: {1} , {2}, {3}", pageType, pageName, Shown, param.ToStringExt());
            }

            Param.MergeStringKeys(param);
            Param.StripKeysWithNullValues();

            PageName = pageName;
            PageType = pageType;

            if (Shown)
            {
                OnRefresh();
            }
            else
            {
                Init();
                SetActive(gameObject, true);//mono是必须打开的，要不然初始化的一些逻辑得不到执行
                Shown = true;
                BringIn();
            }
        }

        /// <summary>
        /// Reuses the existing Param. IsReturning makes any tab page opened during this bring-in
        /// use ShowByReturn too, and FinishBringIn clears it.
        /// </summary>
        public void ShowByReturn()
        {
            if (Shown)
            {
                OnRefresh();
            }
            else
            {
                SetActive(gameObject, true);//mono是必须打开的，要不然初始化的一些逻辑得不到执行
                Shown = true;
                IsReturning = true;
                BringIn();
            }
        }

        public virtual void OnRefresh()
        {

        }

        #endregion

        public virtual AbstractPage ShowTabPage(string pageName, PageParam param = null)
        {
          
            //如果没有PageParent，就查找
            if (ChildrenPageParent == null)
            {
                // The loop does not stop at the first match, so the last "SubPage" found in
                // traversal order wins.
                Transform[] trans = this.transform.GetComponentsInChildren<Transform>();
                foreach (var tran in trans)
                {
                    if (tran.name == "SubPage")
                    {
                        ChildrenPageParent = tran;
                    }
                }
            }
            
            //如果当前已经有打开的TabPage并且修改了TabPage名字，就先关了
            if (CurrentShownTabPage != null && CurrentShownTabPage.PageName != pageName)
            {
                // A tab page of the same name is kept and re-shown, which makes it refresh instead
                // of bringing in again.
                CurrentShownTabPage.Hide();
                CurrentShownTabPage = null;
            }
            
            // A null result leaves CurrentShownTabPage unchanged and returns null.
            var page = PageMgr.GetTabPage(pageName,ChildrenPageParent);
            
            if (page != null)
            {
                page.ParentPage = this;
          
                CurrentShownTabPage = page;
          
                if (IsReturning)
                {
                    CurrentShownTabPage.ShowByReturn();
                }
                else
                {
                    CurrentShownTabPage.Show(pageName, PageType.TabPage, param);
                }

                return CurrentShownTabPage;
            }
            
            return null;
        }
        
        [NonSerialized]
        public AbstractPage CurrentShownTabPage;   

        /// <summary>
        /// Path records are dropped only when the PageCaches singleton exists.
        /// </summary>
        public virtual void Hide(bool eraseOnPathPoint = false)//eraseOnPathPoint 表示隐藏界面后不需要回退，双击弹出界面的情况，由PageCaches.CheckPop进行判断
        {
            if (ShowLog)
            {
                Debug.Log("HidePage : " + PageName);
            }

            if (eraseOnPathPoint)
            {
                if (MonoSingleton<PageCaches>.Exist())
                {
                    MonoSingleton<PageCaches>.Inst.CurrentPathPoint.DeRecordPage(PageName, PageType);
                }
            }
            
            //解决由于没有bringin动画，bringin的动画会影响dismiss中animator的使用
            if (!IsFinishedBringIn)
            {
                // Completing the sequence fires FinishBringIn through OnComplete; without a
                // playing sequence the flag is simply set.
                if (_bringInSequence != null && _bringInSequence.IsPlaying())
                {
                    _bringInSequence.Complete();
                }

                IsFinishedBringIn = true;
            }

            // Nothing happens unless the page was initialised and shown. A tab page is hidden
            // before its parent dismisses.
            if (_inited && Shown && IsFinishedBringIn)
            { 
                //如果有打开的TabPage,先关了TabPage
                if (CurrentShownTabPage != null)
                {
                    CurrentShownTabPage.Hide();
                    CurrentShownTabPage = null;
                }
                Dismiss();
            }
        }

        /// <summary>
        /// Turns off the dismiss tween only for this call, so FinishDismiss runs inside Hide, and
        /// then restores the flag.
        /// </summary>
        public void HideNow(bool eraseOnPathPoint = false)
        {
            var allowTween = allowTweenOnDismiss;
            allowTweenOnDismiss = false;
            Hide(eraseOnPathPoint);
            allowTweenOnDismiss = allowTween;
        }

        #region 页面入场动画

        /// <summary>
        /// Concrete subclass so the events can be created as fields and get listeners in code.
        /// </summary>
        public class PageEvent : UnityEvent<AbstractPage>
        {
        }
        public PageEvent DissmissEvent = new PageEvent();
        public PageEvent FinishDissmissEvent = new PageEvent();

        public PageEvent BringInEvent = new PageEvent();
        public PageEvent FinisBringInEvent = new PageEvent();

        private bool BringIning { get; set; }
        public bool IsFinishedBringIn { get; private set; }

        /// <summary>
        /// OnBringIn and BringInEvent run before the tween starts. A still-playing sequence is
        /// completed before Restart.
        /// </summary>
        private void BringIn()
        {
            BringIning = true;
            IsFinishedBringIn = false;
            OnBringIn();
            BringInEvent.Invoke(this);
            if (allowTweenOnBring && _bringInSequence != null)
            {
                if (_bringInSequence.IsPlaying())
                {
                    _bringInSequence.Complete();
                }
                _bringInSequence.Restart();
            }
            else
            {
                FinishBringIn();
            }
        }

        /// <summary>
        /// Extra calls after the first do nothing, but IsReturning is cleared on every call.
        /// </summary>
        private void FinishBringIn()
        {
            if (BringIning)
            {
                IsFinishedBringIn = true;
                BringIning = false;

                OnFinishBringIn();
                FinisBringInEvent.Invoke(this);
            }

            IsReturning = false;
        }

        public abstract void OnBringIn();
        

        #endregion

        #region 页面出场动画

        public bool Dismissing { get; private set; }

        /// <summary>
        /// OnDismiss and the events run before the tween. A destroyed page skips the tween and
        /// finishes at once.
        /// </summary>
        private void Dismiss(bool destroyed = false)
        {
            Dismissing = true;

            OnDismiss(destroyed);

            DissmissEvent.Invoke(this);

            Messenger<string>.Broadcast("PageDismissEvt", PageName);

            if (!destroyed && allowTweenOnDismiss && _dismissSequence != null)
            {
                if (_dismissSequence.IsPlaying())
                {
                    _dismissSequence.Complete();
                }

                _dismissSequence.Restart();
            }
            else
            {
                FinishDismiss(destroyed);
            }

            
            // Broadcast right after the tween starts, so when a tween plays it comes before
            // FinishDismiss has run.
            Messenger<string>.Broadcast("PageFinishDismiss", PageName);
        }

        /// <summary>
        /// Deactivates the page and clears Shown before OnFinishDismiss, so overrides see the page
        /// as hidden.
        /// </summary>
        private void FinishDismiss(bool destroyed)
        {
            if (Dismissing)
            {
                Dismissing = false;
                SetActive(gameObject, false);
                Shown = false;
                OnFinishDismiss(destroyed);
                FinishDissmissEvent.Invoke(this);
            }
        }

        /// <summary>
        /// Calls SetActive only when the state actually changes.
        /// </summary>
        private static void SetActive(GameObject go, bool state)
        {
            if (go.activeSelf != state)
            {
                go.SetActive(state);
            }
        }

        public virtual void OnFinishBringIn(){}

        public virtual void OnDismiss(bool destroyed){}

        public virtual void OnFinishDismiss(bool destroyed){}

        #endregion

        


        protected bool Destroying { get; private set; }
        public virtual void OnDestroy()
        {
            Destroying = true;
            // Killing the sequences first means Dismiss(true) cannot restart them, and their
            // OnKill callbacks null the fields too.
            if (_dismissSequence != null)
            {
                _dismissSequence.Kill();
                _dismissSequence = null;
            }
            if (_bringInSequence != null)
            {
                _bringInSequence.Kill();
                _bringInSequence = null;
            }

            // Skipped while the application quits, so no dismiss callbacks or broadcasts run at
            // shutdown.
            if (!_appQuit)
            { 
                //dismiss
                if (_inited && Shown )
                {
                    Dismiss(true);
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Hides with eraseOnPathPoint set, so closing by tap drops the page's path record.
        /// </summary>
        protected virtual void OnTapClose()
        {
            Hide(true);
        }

        /// <summary>
        /// Unlike Hide, this does not check that the PageCaches singleton exists before using it.
        /// </summary>
        public void EraseOnPathPoint()
        {
            MonoSingleton<PageCaches>.Inst.CurrentPathPoint.DeRecordPage(PageName, PageType);
        }
        
        private bool _appQuit;

        /// <summary>
        /// Unity calls this before OnDestroy during shutdown; the flag lets OnDestroy skip the
        /// dismiss.
        /// </summary>
        void OnApplicationQuit()
        {
            _appQuit = true;
        }
    }

    public abstract class AbstractPage<T> : AbstractPage where T : AbstractModel
    {
        public T StandardModel;

        /// <summary>
        /// Does not call the base Awake, so the model, not the page, becomes the view's context.
        /// </summary>
        protected override void Awake()
        {
            if (View != null)
            {
                if (StandardModel == null)
                {
                    try
                    {
                        // T must have a constructor that takes the page; if creation fails, the
                        // exception is logged and the model stays null.
                        StandardModel = (T)Activator.CreateInstance(typeof(T), new object[] { this });
                        if (StandardModel != null)
                        {
                            View.SetContext(StandardModel, false);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                else
                {
                    // A model already assigned, for example in the inspector, is bound as it is.
                    View.SetContext(StandardModel, false);
                }
            }
        }
    }
}
