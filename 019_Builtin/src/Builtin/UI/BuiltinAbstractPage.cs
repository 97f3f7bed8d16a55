/*
 * Base lifecycle for builtin UI pages. Show folds the incoming parameters into Param and runs Init
 * once. Init collects the child PageTweener components, builds paused bring-in and dismiss DOTween
 * sequences, and then calls OnCreate. Show then activates the GameObject and runs BringIn, while
 * Hide and HideNow run Dismiss, which ends in FinishDismiss deactivating the object. The flags
 * Shown, BringIning, IsFinishedBringIn and Dismissing are shared by these methods, and each Finish
 * step only runs its hooks and events while the matching in-progress flag is set. Subclasses hook
 * in through the On* methods, and outside listeners through the four PageEvent fields.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.Events;

namespace Builtin.UI
{
    /// <summary>
    /// Builtin界面基类
    /// </summary>
    public abstract class BuiltinAbstractPage : UIBinding.MonoBehaviourContext
    {
        /// <summary>
        /// 页面事件的类
        /// </summary>
        public class PageEvent : UnityEvent<BuiltinAbstractPage> { }

        public RootModelView _view;

        /// <summary>
        /// Lazily fetches RootModelView from the same GameObject and caches it in _view. If none
        /// exists it logs an error and returns null, and Awake then skips SetContext.
        /// </summary>
        protected RootModelView View {
            get {
                if (_view == null) {
                    _view = GetComponent<RootModelView>();
                    if (_view == null) {
                        Debug.LogError("RootModelView not exit");
                    }
                }

                return _view;
            }
        }
    
        
        /// <summary>
        /// 页面名
        /// </summary> 
        [System.NonSerialized] public string PageName;

        /// <summary>
        /// 子页面挂载的父节点
        /// </summary>
        public Transform ChildrenPageParent;

        /// <summary>
        /// 父Page
        /// </summary>
        [System.NonSerialized] public BuiltinAbstractPage ParentPage;

        /// <summary>
        /// 界面是否初始化
        /// </summary>
        bool _inited;

        /// <summary>
        /// 界面是否已处于Show状态
        /// </summary>
        [System.NonSerialized]
        public bool Shown;

        [Header("动画参数")]
        [Space]
        public bool IgnoreTimeScale = true;

        /// <summary>
        /// Starts as an empty array so it is never null. Init replaces it once with
        /// GetComponentsInChildren, which by Unity's default returns only components on active
        /// objects.
        /// </summary>
        PageTweener[] _tweens = new PageTweener[0];
        public bool allowTweenOnBring = true;

        /// <summary>
        /// Built once in InitTweenSequence and replayed with Restart on every show. A kill, from
        /// DOTween or from OnDestroy, sets it back to null.
        /// </summary>
        Sequence _bringInSequence;

        Sequence _dismissSequence;
        public bool allowTweenOnDismiss = true;


        /// <summary>
        /// 界面UI参数
        /// </summary>
        public PageParam Param = new PageParam();

        /// <summary>
        /// 界面隐藏时触发的事件
        /// </summary>
        public PageEvent DissmissEvent = new PageEvent();

        /// <summary>
        /// Fires after the page has been deactivated and Shown is false, right after
        /// OnFinishDismiss.
        /// </summary>
        public PageEvent FinishDissmissEvent = new PageEvent();

        public PageEvent BringInEvent = new PageEvent();

        public PageEvent FinisBringInEvent = new PageEvent();
        
        /// <summary>
        /// Static, so one switch turns Show and Hide logging on or off for every page.
        /// </summary>
        public static bool ShowLog;

        /// <summary>
        /// Set only by ShowByReturn and cleared at the end of every FinishBringIn call, so it is
        /// true only during that bring-in.
        /// </summary>
        protected bool IsReturning;


        /// <summary>
        /// Set in OnApplicationQuit so that OnDestroy skips the dismiss callbacks while the
        /// application is shutting down.
        /// </summary>
        bool _appQuit;

        protected virtual void Awake()
        {
            if (View != null)
            {
                View.SetContext(this);
            }
        } 

        /// <summary>
        /// 初始化
        /// </summary>
        void Init()
        {
            // Guards against re-running setup: tweens are gathered, sequences built and OnCreate
            // called once per instance, before the first activation.
            if (!_inited)
            {
                _tweens = GetComponentsInChildren<PageTweener>();

                InitTweenSequence();

                OnCreate();

                _inited = true;
            }
        }

        /// <summary>
        /// 初始化tween动画
        /// </summary>
        void InitTweenSequence()
        {
            _bringInSequence = null;
            _dismissSequence = null;
            if (_tweens.Length == 0)
            {
                return;
            }

            // SetAutoKill(false) keeps the sequence alive after it completes so Restart can replay
            // it. Pause stops it from playing as soon as it is created.
            _bringInSequence = DOTween.Sequence()
                .SetUpdate(IgnoreTimeScale)
                .OnComplete(FinishBringIn)
                .SetAutoKill(false)
                .OnKill(() => _bringInSequence = null)
                .Pause();

            // Completion leads to FinishDismiss(false), so the page deactivates only when the
            // reverse tweens end.
            _dismissSequence = DOTween.Sequence()
                .SetUpdate(IgnoreTimeScale)
                .OnComplete(() => FinishDismiss(false))
                .SetAutoKill(false)
                .OnKill(() => _dismissSequence = null)
                .Pause();

            // Join runs every tweener in parallel, so each sequence lasts as long as its longest
            // tweener. Tweeners whose side is null are left out of that sequence only.
            foreach (var tween in _tweens)
            {
                if (tween.ForwardTweener != null)
                    _bringInSequence.Join(tween.ForwardTweener);

                if (tween.ReverseTweener != null)
                    _dismissSequence.Join(tween.ReverseTweener);
            }
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="param"></param>
        public void Show(string pageName, PageParam param)
        {
            if (ShowLog)
            {
                Debug.LogFormat("Show BuiltinPage : {0}", pageName);
            }

            // Param is one instance owned by the page and reused for every Show. The caller's
            // param is folded into it here, before any hook reads it.
            Param.MergeStringKeys(param);
            Param.StripKeysWithNullValues();

            PageName = pageName;
            // A page that is already open only gets OnRefresh, after PageName and Param have been
            // updated. BringIn, its hooks and its events do not run again.
            if (Shown)
            {
                OnRefresh();
                return;
            }

            Init();

            SetActive(this.gameObject, true);

            Shown = true;
            BringIn();
        }

        /// <summary>
        /// Reopens the page without touching Param or PageName and without calling Init.
        /// IsReturning lets OnBringIn and BringInEvent listeners tell this path apart from Show.
        /// </summary>
        public void ShowByReturn()
        {
            if (Shown)
            {
                OnRefresh();
                return;
            }

            SetActive(this.gameObject, true);

            Shown = true;
            IsReturning = true;

            BringIn();
        }

        /// <summary>
        /// Builtin Page刷新时调用
        /// </summary>
        public virtual void OnRefresh()
        {

        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        public void Hide(bool eraseOnPathPoint = false)
        {
            if (ShowLog)
            {
                Debug.Log("HidePage : " + PageName);
            }

            // A hide during the intro jumps the bring-in sequence to its end, which runs
            // FinishBringIn through OnComplete. The flag is also forced true so the dismiss below
            // can start.
            if (!IsFinishedBringIn)
            {
                if (_bringInSequence != null && _bringInSequence.IsPlaying())
                {
                    _bringInSequence.Complete();
                }

                IsFinishedBringIn = true;
            }

            // Pages that are uninitialized, already hidden, or already dismissing are ignored, so
            // repeated Hide calls start only one dismiss.
            if (_inited && Shown && IsFinishedBringIn && !Dismissing)
            {
                Dismiss();
            }
        }

        /// <summary>
        /// Switches the dismiss tween off for the duration of this call, so Dismiss goes straight
        /// to FinishDismiss and the page is inactive before HideNow returns. The caller's setting
        /// is restored afterwards.
        /// </summary>
        public void HideNow(bool eraseOnPathPoint = false)
        {
            var dat = allowTweenOnDismiss;
            allowTweenOnDismiss = false;

            Hide(eraseOnPathPoint);

            allowTweenOnDismiss = dat;
        }

        /// <summary>
        /// Set by BringIn and cleared by FinishBringIn. It stops a late sequence completion from
        /// running OnFinishBringIn and FinisBringInEvent a second time.
        /// </summary>
        bool BringIning {get;set;}

        /// <summary>
        /// 界面弹出
        /// </summary>
        void BringIn()
        {
            BringIning = true;
            IsFinishedBringIn = false;

            // OnBringIn and BringInEvent run before any tween starts, while IsFinishedBringIn is
            // still false.
            OnBringIn();
            BringInEvent.Invoke(this);

            if (allowTweenOnBring && _bringInSequence != null)
            {
                if (_bringInSequence.IsPlaying())
                {
                    _bringInSequence.Complete();
                }

                // Restart(true) replays the sequence from the beginning, including its delays.
                _bringInSequence.Restart(true);
            }
            else
            {
                // With no tweens, or with bring-in tweening disabled, the bring-in finishes
                // synchronously inside Show.
                FinishBringIn();
            }
        }

        /// <summary>
        /// 进出界面是否完成
        /// </summary>
        public bool IsFinishedBringIn { get; private set; }

        /// <summary>
        /// 弹出动画完成回调
        /// </summary>
        void FinishBringIn()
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

        public bool Dismissing { get; private set; }

        /// <summary>
        /// 界面隐藏
        /// </summary>
        void Dismiss(bool destroyed = false)
        {
            // Set first so that Hide calls made during OnDismiss or the tween do not start a
            // second dismiss.
            Dismissing = true;

            OnDismiss(destroyed);
            DissmissEvent.Invoke(this);

            // A dismiss caused by destruction never plays the tween; it finishes at once with
            // destroyed=true.
            if (!destroyed && allowTweenOnDismiss && _dismissSequence != null)
            {
                if (_dismissSequence.IsPlaying())
                {
                    _dismissSequence.Complete();
                }

                _dismissSequence.Restart(true);
            }
            else
            {
                FinishDismiss(destroyed);
            }
        }


        /// <summary>
        /// 隐藏动画结束回调
        /// </summary>
        /// <param name="destroyed"></param>
        void FinishDismiss(bool destroyed)
        {
            // Dismissing guards the body, so a repeated completion callback does nothing. The
            // object is deactivated and Shown cleared before OnFinishDismiss and
            // FinishDissmissEvent run.
            if (Dismissing)
            {
                Dismissing = false;

                SetActive(this.gameObject, false);
                Shown = false;

                OnFinishDismiss(destroyed);
                FinishDissmissEvent.Invoke(this);
            }
        }

        /// <summary>
        /// Compares activeSelf, so the page's own flag follows the requested state even under an
        /// inactive parent.
        /// </summary>
        static void SetActive(GameObject go, bool state)
        {
            if (go.activeSelf != state)
            {
                go.SetActive(state);
            }
        }

        #region Life Cycle

        /// <summary>
        /// 界面第一次打开会走的回调
        /// </summary>
        public abstract void OnCreate();

        /// <summary>
        /// 界面弹出时会走的方法，每次显示界面时都会走这个方法
        /// </summary>
        public abstract void OnBringIn();

        /// <summary>
        /// 弹出动画完成时回调
        /// </summary>
        public virtual void OnFinishBringIn()
        {

        }

        /// <summary>
        /// 隐藏界面时会走的方法，每次隐藏界面时都会走这个方法
        /// </summary>
        public virtual void OnDismiss(bool destroyed)
        {

        }

        public virtual void OnFinishDismiss(bool destroyed)
        {

        }

        /// <summary>
        /// Set at the start of OnDestroy, so overrides of OnDismiss and OnFinishDismiss can tell
        /// that destruction is in progress.
        /// </summary>
        protected bool Destroying { get; private set; }

        public virtual void OnDestroy()
        {
            Destroying = true;

            // Both sequences are killed first, so no tween callback can reach a destroyed object.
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

            // Pages still shown get OnDismiss, DissmissEvent, OnFinishDismiss(true) and
            // FinishDissmissEvent, with no tween. This is skipped during application quit.
            if (!_appQuit && _inited && Shown)
            {
                Dismiss(true);
            }
        }

        #endregion

        /// <summary>
        /// The default close path calls Hide(true). Subclasses override this method to add
        /// conditions.
        /// </summary>
        protected virtual void OnTapClose()
        {
            Hide(true);
        }

        void OnApplicationQuit()
        {
            _appQuit = true;
        }
    }
}
