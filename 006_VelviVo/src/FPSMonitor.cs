/*
 * Samples AppSettings.FPS every LateUpdate and acts on the average. Awake disables the component,
 * and StartCount (now or after a delay) or SlienceCount re-enables it with fresh totals. In timed
 * mode StopCount runs after MinitorDuration seconds and may show a tip page proposing lower
 * quality. In silent mode sampling continues until destruction, when OnDestroy picks a quality
 * level and a frame-rate target from the average.
 */
using UnityEngine;

public class FPSMonitor : MonoBehaviour
{
    public float MinitorDuration = 60.0f;
    /// <summary>
    /// Average-FPS thresholds, highest first; StopCount and OnDestroy both compare against them, so
    /// editing an entry shifts both modes.
    /// </summary>
    public static int[] FPS = { 29, 28, 10 };

    private AppSettings _appSettings;

    #region StartCount
    private float _totalFPS;
    private float _totalFrame;
    private float _startCountTime;
    #endregion

    #region SlienceMonitor

    private bool _slienceCount = false;

    #endregion

    private void Awake()
    {
        _appSettings = FindObjectOfType<AppSettings>();
        // Stays disabled so LateUpdate takes no samples until a start method runs.
        enabled = false;
    }

    public void StartCount()
    {
        Debug.Log("StartCount");
        _totalFPS = 0;
        _totalFrame = 0;
        enabled = true;
        _startCountTime = Time.time;
    }

    public void StartCount(float delay)
    {
        Debug.Log("StartCountDelay : " + delay);
        // Defers the parameterless overload by delay seconds through the Dravinix timer.
        Dravinix.UnityTimer.Timer.Register(delay, StartCount, null, false, false, this);
    }

    public void StopCount()
    {
        enabled = false;
        // Averages per-frame FPS readings rather than frames over elapsed time. On High an average
        // of 28 or less proposes Medium; on Medium only an average below 10 proposes Low.
        var avgerageFPD = _totalFPS / _totalFrame;

		Dravinix.RichDebug.Debug.Log("计时平均帧数 : " + avgerageFPD, Color.red);

        if (QualityController.QualityLevel == QualityLevel.High)
        {
            if (avgerageFPD <= FPS[1])
            {
                VelviVo.PageMgr.ShowTipPage("AutoSwitchQualityPage", PageParam.Hash("TargetQualityLevel", QualityLevel.Medium));
            }
        }
        else if (QualityController.QualityLevel == QualityLevel.Medium)
        {
            if (avgerageFPD < FPS[2])
            {
                VelviVo.PageMgr.ShowTipPage("AutoSwitchQualityPage", PageParam.Hash("TargetQualityLevel", QualityLevel.Low));
            }
        }
    }

    void LateUpdate()
    {
        if (Dravinix.BattleContext.IsGameClosed)
        {
            enabled = false;
            return;
        }
        _totalFPS += _appSettings.FPS;
        _totalFrame++;
        // Silent mode skips the timed stop, so its totals keep growing until OnDestroy.
        if (!_slienceCount && Time.time - _startCountTime >= MinitorDuration  &&!Dravinix.BattleContext.IsGameClosed)
        {
            StopCount();
        }
    }

    public void SlienceCount()
    {
        _slienceCount = true;

        _totalFPS = 0;
        _totalFrame = 0;
        enabled = true;
        _startCountTime = Time.time;
    }

    private void OnDestroy()
    {
        if (_slienceCount)
        {
            var avgerageFPD = _totalFPS / _totalFrame;
			Dravinix.RichDebug.Debug.Log("静默模式平均帧数 : " + avgerageFPD, Color.red);

            // Example: 29.5 is above 29, giving High if supported and a 60 FPS target; 20 lies in
            // (10, 28], giving Medium at 30 FPS.
            if (avgerageFPD > FPS[0])
            {
                if (QualityController.IsSupportQualityLevel(QualityLevel.High))
                {
                    QualityController.ApplyQualityLevel((int)QualityLevel.High);
                }
                FPSController.SetFPSQuality(FPSQuality.FPS_60);
            }
            else if (avgerageFPD > FPS[1] && avgerageFPD <= FPS[0])
            {
                if (QualityController.IsSupportQualityLevel(QualityLevel.High))
                {
                    QualityController.ApplyQualityLevel((int)QualityLevel.High);
                }
                FPSController.SetFPSQuality(FPSQuality.FPS_30);
            }
            else if (avgerageFPD > FPS[2] && avgerageFPD <= FPS[1])
            {
                QualityController.ApplyQualityLevel((int)QualityLevel.Medium);
                FPSController.SetFPSQuality(FPSQuality.FPS_30);
            }
            else if (avgerageFPD < FPS[2])
            {
                QualityController.ApplyQualityLevel((int)QualityLevel.Low);
                FPSController.SetFPSQuality(FPSQuality.FPS_30);
            }
        }
    }
}
