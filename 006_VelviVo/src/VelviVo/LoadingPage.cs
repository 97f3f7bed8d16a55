/*
 * Drives a loading page whose progress bar, status text, tip and version label are UI-bound
 * properties. Callers set a target cap and a rate, and each Update frame advances the bar toward
 * that cap while running. The download and stop methods pause that animation and write a fixed
 * value instead. Update also fills in the fallback status text and the version label every frame,
 * and picks a random tip once when none is set.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using Dravinix;
using Dravinix.GameFramework;
using Photon;
using static VelviVo.UIPage;

/// <summary>
/// Log 加载界面
/// </summary>
///
namespace VelviVo
{
    public class LoadingPage : AbstractPage
    {
        /// <summary>
        /// Each backing field is a UIBinding value, and the public properties below only forward
        /// GetValue and SetValue, so the bound UI shows whatever these hold.
        /// </summary>
        private readonly UIBinding.FloatProperty _privateLoadingProgressProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.Property<string> _privateLoadingTextProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLoadingTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateVersionInfoProperty = new UIBinding.Property<string>();

        private readonly UIBinding.BoolProperty _privateIsSuperJoyChannelProperty = new UIBinding.BoolProperty();
        
        public float LoadingProgress { get { return _privateLoadingProgressProperty.GetValue(); } set { _privateLoadingProgressProperty.SetValue(value); } }
        public string LoadingText { get { return _privateLoadingTextProperty.GetValue(); } set { _privateLoadingTextProperty.SetValue(value); } }
        public string LoadingTip { get { return _privateLoadingTipProperty.GetValue(); } set { _privateLoadingTipProperty.SetValue(value); } }
        public string VersionInfo { get { return _privateVersionInfoProperty.GetValue(); } set { _privateVersionInfoProperty.SetValue(value); } }
        public bool IsSuperJoyChannel { get { return _privateIsSuperJoyChannelProperty.GetValue(); } set { _privateIsSuperJoyChannelProperty.SetValue(value); } }

        /// <summary>
        /// Shared animation state read by Update: the cap the bar may reach, the gain per second,
        /// and whether it advances at all.
        /// </summary>
        private float _maxProgress = 1.0f;
        private float _progressSpeed = 0.2f;
        private bool _loadingRunning = true;

        private string _progressText;
        private const string DefaultLoadingText = "Loading";

        private string _baseVersionInfo;

        /// <summary>
        /// 设置最大的比重,小于最大比重的进度是匀速的,大于最大比重的部分根据speed设置的速度慢慢减小
        /// </summary>
        /// <param name="start">起始进度,小于0则表示不设置,使用上次的起始进度</param>
        /// <param name="max">最大比重</param>
        /// <param name="speed">速度大小</param>
        /// <param name="text">进度文字</param>
        public void SetLoadingProgress(float start, float max, float speed, string text = null)
        {
            // A negative start keeps the current bar value. The cap is clamped to 0..1, and text
            // is looked up through LanguageManager, so callers pass a key rather than a display
            // string.
            if (start >= 0)
                LoadingProgress = start;
            _maxProgress = Mathf.Clamp01(max);
            _progressSpeed = speed;
            if (text != null)
                _progressText = LanguageManager.GetValue(text);
            _loadingRunning = true;
        }

        /// <summary>
        /// 停止加载进度
        /// </summary>
        public void StopLoadProgress()
        {
            _loadingRunning = false;
        }

        /// <summary>
        /// 继续加载进度
        /// </summary>
        public void ResumeLoadProgress(string loadingText = null)
        {
            _loadingRunning = true;
            if (loadingText != null)
                _progressText = LanguageManager.GetValue(loadingText);
        }

        /// <summary>
        /// 继续加载进度
        /// </summary>
        /// <param name="start">起始进度,小于0则表示不设置,使用上次的起始进度</param>
        /// <param name="loadingText"></param>
        public void ResumeLoadProgress(float start, string loadingText = null)
        {
            if (start >= 0)
                LoadingProgress = start;
            _loadingRunning = true;
            if (loadingText != null)
                _progressText = LanguageManager.GetValue(loadingText);
        }

        /// <summary>
        /// 等待到达某个进度或者动画时间结束
        /// </summary>
        /// <param name="max"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public IEnumerator WaitForFilled(float max = 1.0f, float time = 0.5f)
        {
            // Nothing happens when the bar is already at max or time is not positive. Otherwise
            // the speed is 1/time per second, so time 0.5 gives 2 per second and a bar at 0.6
            // reaches max 1.0 in 0.2 s. The wait always lasts the full time.
            if (LoadingProgress < max && time > 0)
            {
                _loadingRunning = true;
                _maxProgress = max;
                _progressSpeed = 1.0f / time;
                yield return Yielders.GetWaitForSeconds(time);
            }
        }

        /// <summary>
        /// 设置进度增长的速度
        /// </summary>
        /// <param name="max">继续增长的百分比终点</param>
        /// <param name="leftTime">要达到终点预计要用的时间</param>
        public void SetSpeed(float max, float leftTime)
        {
            // The speed is set so the remaining gap closes in leftTime seconds: at 0.4 with max
            // 0.8 and leftTime 2, it is 0.2 per second. When the bar is already at or past max,
            // the speed is unchanged but the new cap still clamps the bar on the next running
            // frame.
            _maxProgress = max;
            if (LoadingProgress < max)
            {
                float cmax = max - LoadingProgress;
                _progressSpeed = cmax / leftTime;
            }
        }

        private void Start()
        {
            // The base label is Version_ChannelId_CommitId, and Update appends the resource
            // package version to it.
            StringBuilder builder = new StringBuilder(GameConfig.Version + "_" + GameConfig.ChannelId);
            builder.Append("_" + About.CommitId);
            _baseVersionInfo = builder.ToString();
        }

        private void Update()
        {
            // Falls back to the localized default key whenever no text has been set, checked every
            // frame.
            if (string.IsNullOrEmpty(_progressText))
            {
                _progressText = LanguageManager.GetValue(DefaultLoadingText);
            }

            if (ResourcePackageUtils.DefaultPackage != null)
            {
                // While a default resource package exists, its version is appended as
                // "&(version)".
                VersionInfo = _baseVersionInfo + "&" + "(" + ResourcePackageUtils.DefaultPackage.GetPackageVersion() + ")";
            }
            else
            {
                VersionInfo = _baseVersionInfo;
            }

            LoadingText = _progressText;

            // A tip is chosen only while none is set, so it stays fixed until SetLoadingTip
            // replaces it. Passing null makes a new random tip be picked next frame.
            if (LoadingTip == null)
            {
                // The air-base tip pool is used when the next level is the air base or the current
                // room is in Tournament mode.
                if (Level3.NextLevel == "Level2_Airbase" || (MonoSingletonAC<GameRoomMgr>.Exist() &&
                    MonoSingletonAC<GameRoomMgr>.Inst.GameMode == Dravinix.Base.EF5.GameMode.Tournament))
                {
                    LoadingTip = LanguageManager.GetAirBaseRandomLoadingTip();
                }
                else
                {
                    LoadingTip = LanguageManager.GetRandomLoadingTip();
                }
            }

            if (_loadingRunning)
            {
                // Linear growth: at speed 0.2 and 60 fps, each frame adds about 0.0033. The clamp
                // also pulls a bar that is above the cap down to it.
                LoadingProgress += Time.deltaTime*_progressSpeed;
                LoadingProgress = Mathf.Clamp(LoadingProgress, 0, _maxProgress);
            }
        }

        /// <summary>
        /// 下载进度直接赋值
        /// </summary>
        /// <param name="progress"></param>
        public void SetDownloadProgress(float progress, string text = null)
        {
            // Unlike StopLoadProgressWith, the text here is shown as given and is not localized.
            _loadingRunning = false;
            LoadingProgress = progress;
            if (text != null)
                _progressText = text;
        }

        /// <summary>
        /// 停止程序进度条，跳到某个指定进度，一般用于下载，用于比如下载完成后自同步完成之前的进度显示
        /// </summary>
        /// <param name="progress"></param>
        public void StopLoadProgressWith(float progress, string loadingText = null)
        {
            _loadingRunning = false;
            LoadingProgress = progress;
            if (loadingText != null)
                _progressText = LanguageManager.GetValue(loadingText);
        }

        public void SetLoadingTip(string loadingTip)
        {
            LoadingTip = loadingTip;
        }

        public override void OnBringIn()
        {
        }

        public override void OnCreate()
        {
            // The channel flag is read once when the page is created.
            IsSuperJoyChannel = GameConfigExtensions.IsSuperJoyChannel();
        }
    }
}
