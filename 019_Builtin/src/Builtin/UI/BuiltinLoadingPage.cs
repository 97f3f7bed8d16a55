/*
 * Loading screen that shows a progress value, a status text, a tip and a version string. While
 * _loadingRunning is true, Update raises LoadingProgress by _progressSpeed per second and clamps
 * it to the range 0 to _maxProgress. SetLoadingProgress, ResumeLoadProgress, WaitForFilled and
 * SetSpeed tune this simulated growth. SetDownloadProgress and StopLoadProgressWith stop it and
 * set the value directly. Update also refreshes the text and version string every frame, picking a
 * random tip when none is set.
 */
using System.Collections;
using System.Text;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.GameFramework;

namespace Builtin.UI
{
    public class BuiltinLoadingPage : BuiltinAbstractPage
    {
        private readonly FloatProperty _privateLoadingProgressProperty = new FloatProperty();
        private readonly Property<string> _privateLoadingTextProperty = new Property<string>();
        private readonly Property<string> _privateLoadingTipProperty = new Property<string>();
        private readonly Property<string> _privateVersionInfoProperty = new Property<string>();
        private readonly BoolProperty _privateIsSuperJoyChannelProperty = new BoolProperty();
        /// <summary>
        /// The cap for the simulated growth; Update clamps the progress to it on every running
        /// frame.
        /// </summary>
        private float _maxProgress = 1;//伪进度最大值
        /// <summary>
        /// Progress units per second; the default of 0.2 takes 5 seconds to go from 0 to 1.
        /// </summary>
        private float _progressSpeed = 0.2f;
        private string _progressText;
        /// <summary>
        /// Starts true, so progress grows from the first Update without any call.
        /// </summary>
        private bool _loadingRunning = true;
        private string _baseVersionInfo;
       
        private const string DefaultLoadingText = "Loading";
        
        
        public float LoadingProgress
        {
            get { return _privateLoadingProgressProperty.GetValue(); }
            set { _privateLoadingProgressProperty.SetValue(value); }
        }

        public string LoadingText
        {
            get { return _privateLoadingTextProperty.GetValue(); }
            set { _privateLoadingTextProperty.SetValue(value); }
        }

        public string LoadingTip
        {
            get { return _privateLoadingTipProperty.GetValue(); }
            set { _privateLoadingTipProperty.SetValue(value); }
        }
        public string VersionInfo
        {
            get { return _privateVersionInfoProperty.GetValue(); }
            set { _privateVersionInfoProperty.SetValue(value); }
        }

        public bool IsSuperJoyChannel
        {
            get => _privateIsSuperJoyChannelProperty.GetValue();
            set => _privateIsSuperJoyChannelProperty.SetValue(value);
        }
    
        public RawImage FillBg;

        /// <summary>
        /// 设置伪进度条
        /// </summary>
        /// <param name="start">当前进度</param>
        /// <param name="max">伪进度的最大值，需要结合真实加载逻辑合理设定</param>
        /// <param name="speed">增长速度，一般都是控制在2-3秒的范围，过短看起来不真实，过长看起来有卡的感觉</param>
        public void SetLoadingProgress(float start, float max, float speed,string text = null)
        {
            // A negative start keeps the current progress.
            if (start >= 0)
                LoadingProgress = start;
            // Clamped to the range 0 to 1 here, while WaitForFilled and SetSpeed store max
            // unclamped.
            _maxProgress = Mathf.Clamp01( max);
            _progressSpeed = speed;
            if (text != null)
            {
                // The text is a language key; it is localized once here and shown by Update.
                _progressText = LanguageManager.GetValue(text);
            }
            _loadingRunning = true;
        }

        /// <summary>
        /// 停止伪进度增长
        /// </summary>
        public void StopLoadProgress()
        {
            _loadingRunning = false;
        }
        /// <summary>
        /// 恢复伪进度增长
        /// </summary>
        /// <param name="loadingText"></param>
        public void ResumeLoadProgress(string loadingText = null)
        {
            _loadingRunning = true;
            if (loadingText != null)
            {
                _progressText = LanguageManager.GetValue(loadingText);
            }
        }
        
        /// <summary>
        /// 恢复伪进度增长
        /// </summary>
        /// <param name="start">伪进度的起始点</param>
        /// <param name="loadingText"></param>
        public void ResumeLoadProgress(float start, string loadingText = null)
        {
            if (start >= 0)
                LoadingProgress = start;
            _loadingRunning = true;
            if (loadingText != null)
            {
                _progressText = LanguageManager.GetValue(loadingText);
            }
        }

        public IEnumerator WaitForFilled(float max = 1f, float time = 0.5f)
        {
            // Returns at once when progress already reaches max or time is not positive. The speed
            // 1/time would fill the full 0 to 1 range in time seconds, yet the wait always lasts
            // time. For example, time 0.5 gives 2 per second: going from 0.6 to 1 takes 0.2
            // seconds, then the bar holds at 1 for the rest of the wait.
            if (LoadingProgress < max && time > 0)
            {
                _loadingRunning = true;
                _maxProgress = max;
                _progressSpeed = 1.0f / time;
                yield return Yielders.GetWaitForSeconds(time);
            }
        }

        /// <summary>
        /// 设置伪进度速度和结束时间, 任意时刻调整，比如伪进度还没到，真实进度结束了，这时调用一下，
        /// 前提是progress &lt;= max leftTime -fake>0
        /// </summary>
        /// <param name="max"></param>
        /// <param name="leftTime"></param>
        public void SetSpeed(float max, float leftTime)
        {
            // The speed becomes the remaining distance divided by leftTime; for example, progress
            // 0.4, max 0.9 and leftTime 2 give 0.25 per second. When progress is already at or
            // above max the speed is kept, and a lower max pulls progress down to it on the next
            // running Update.
            _maxProgress = max;
            if (LoadingProgress < max)
            {
                float p1Cur = max - LoadingProgress;
                _progressSpeed = p1Cur / leftTime;
            }
        }
        
        void Start()
        {
            //面板初始化
            StringBuilder sb = new StringBuilder(GameConfig.Version + "_" + GameConfig.ChannelId);
            // The base version string is built once here. Update appends the package version when
            // one exists.
            sb.Append("_"+ About.CommitId);
            _baseVersionInfo = sb.ToString();
        }
        
        void Update()
        {
            // The default text is restored whenever the text is null or empty.
            if (string.IsNullOrEmpty(_progressText))
            {
                _progressText = LanguageManager.GetValue(DefaultLoadingText);
            }

            // Rebuilt every frame, so the package version appears as soon as the default package
            // exists.
            if (ResourcePackageUtils.DefaultPackage != null)
            {
                VersionInfo = _baseVersionInfo + "&(" + ResourcePackageUtils.DefaultPackage.GetPackageVersion() + ")";
            }
            else
            {
                VersionInfo = _baseVersionInfo;
            }
            LoadingText = _progressText;

            // Only null triggers a random tip; an empty string set through SetLoadingTip stays
            // empty.
            if (LoadingTip == null)
            {
                LoadingTip = LanguageManager.GetRandomLoadingTip();
            }
            
            if (_loadingRunning)
            {
                // Uses scaled Time.deltaTime, so a time scale of 0 freezes the simulated progress.
                LoadingProgress += Time.deltaTime * _progressSpeed;
                LoadingProgress = Mathf.Clamp(LoadingProgress, 0, _maxProgress);
            }
        }

        public void SetDownloadProgress(float progress, string text = null)
        {
            // Real progress replaces the simulated growth. The value is not clamped here, and the
            // text is shown as given, without localization.
            _loadingRunning = false;
            
            LoadingProgress = progress;
            if (text != null)
            {
                _progressText = text;
            }
        }

        /// <summary>
        /// 关闭进度条，并设置进度
        /// </summary>
        /// <param name="progress"></param>
        public void StopLoadProgressWith(float progress, string loadingText = null)
        {
            _loadingRunning = false;
            LoadingProgress = progress;
            if (loadingText != null)
            {
                _progressText = LanguageManager.GetValue(loadingText);
            }
        }

        public void SetLoadingTip(string loadingTip)
        {
            LoadingTip = loadingTip;
        }
        
        #region AbstractPage
        public override void OnBringIn()
        {
        }

        public override void OnCreate()
        {
            // Assigns a static loader, which affects every UGUIImageBinding.
            UGUIImageBinding.SpriteLoader = BuiltinLoader.SpriteLoader;
            IsSuperJoyChannel = GameConfigExtensions.IsSuperJoyChannel();
        }

        #endregion
    }
}
