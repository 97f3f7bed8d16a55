/*
 * Drives periodic lightning. Once per second, Update ticks a counter, and when the counter reaches
 * a moving random target it starts the Lightning coroutine. Every two seconds it also picks a new
 * strike position from the current camera. The coroutine spawns the bolt prefab, ramps _intensity
 * up, plays a thunder clip, holds for LightningFlashLength seconds, then ramps back down. A
 * "GameOver" message, subscribed in Awake and removed in OnDestroy, stops the coroutines and fades
 * the audio source out. Update does nothing once BattleManager reports game over.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Dravinix;

public class LightningManager : MonoBehaviour
{
    #region Fields and Properties

    [FormerlySerializedAs("minIntensity")] public float MinIntensity = 1f;
    [FormerlySerializedAs("maxIntensity")] public float MaxIntensity = 1.5f;
    [FormerlySerializedAs("lightningBolt")] public GameObject LightningBolt;
    [FormerlySerializedAs("lightningFlashLength")] public float LightningFlashLength;
    [FormerlySerializedAs("soundComponent")] public AudioSource SoundComponent;
    private int _count;
    /// <summary>
    /// The first strike comes on the fifth one-second tick.
    /// </summary>
    private int _nexLightningTime = 5;
    private float _intensity;
    public AudioClip[] ThunderClips = new AudioClip[5];
    private bool _lightning;

    private Vector3 _lightningPosition = new Vector3(0, 2000, 0);

    #endregion

    private void Awake()
    {
        AddListener();
    }

    /// <summary>
    /// OnDestroy
    /// </summary>
    private void OnDestroy()
    {
        RemoveListener();
    }

    private void LightningInvoke()
    {
        _count++;
        // The counter rises by 1 and the target by 5 to 14, so equality is always reached. For
        // example, if the target moves from 5 to 12, the next strike comes 7 ticks later. The
        // target advances even while a flash is running, which skips that strike.
        if (_count == _nexLightningTime)
        {
            _nexLightningTime += UnityEngine.Random.Range(5, 15);
            if (!_lightning)
            {
                StartCoroutine(Lightning());
            }
        }
    }

    private void OnDisable()
    {
        CancelInvoke();
    }

    private void Update()
    {
        if (Dravinix.BattleManager.IsGameOver) return;
        // Both timers are compared against Time.time, so they pause while time is scaled to zero.
        if (Time.time - _lastRandomTime > 2.0f)
        {
            RandomPosition();
            _lastRandomTime = Time.time;
        }

        if (Time.time - _lastLightningTime > 1.0f)
        {
            LightningInvoke();
            _lastLightningTime = Time.time;
        }
    }

    private void RandomPosition()
    {
        if (Dravinix.MonoSingleton<CameraManager>.Exist())
        {
            // Takes a random point in the upper half of the viewport, at an integer depth of 8000
            // to 11999 units.
            Vector3 pos = Dravinix.MonoSingleton<CameraManager>.Inst.CurrentCamera
                .ViewportToWorldPoint(new Vector3(UnityEngine.Random.Range(0.0f, 1.0f),
                    UnityEngine.Random.Range(0.5f, 1.0f),
                    UnityEngine.Random.Range(8000, 12000)));
            // Height is forced to 2000, so only X and Z follow the camera.
            pos.y = 2000f;
            _lightningPosition = pos;
        }
    }

    private float _lastRandomTime = 0;
    private float _lastLightningTime = 0;

    [InspectorButton(InspectorDiplayMode.Default, "")]
    private System.Collections.IEnumerator Lightning()
    {
        _lightning = true;
        Instantiate(LightningBolt, _lightningPosition, Quaternion.identity);

        var lightningIntensity = UnityEngine.Random.Range(MinIntensity, MaxIntensity);
        _intensity = 0;
        // Rises by 0.22 per frame, so a target of 1.3 takes 6 frames and overshoots to 1.32.
        while (_intensity < lightningIntensity)
        {
            _intensity += 0.22f;
            yield return null;
        }

        PlayThunderSound();

        // 闪电持续的时间
        for (var onTimer = 0.0f; onTimer < LightningFlashLength; onTimer += Time.deltaTime)
            yield return null;

        // Falls by 0.14 per frame. From 1.32 that takes 10 frames and ends at about -0.08, which
        // the next line clamps to 0.
        while (_intensity > 0)
        {
            _intensity -= 0.14f;
            yield return null;
        }

        if (_intensity <= 0) _intensity = 0;
        _lightning = false;
    }

    /// <summary>
    /// 播放打雷音效
    /// </summary>
    private void PlayThunderSound()
    {
        if (!Dravinix.LocalSettings.SoundOn)
            return;

        // The integer Range excludes its upper bound, so any clip slot can be picked.
        int index = UnityEngine.Random.Range(0,ThunderClips.Length);
        SoundComponent.PlayOneShot(ThunderClips[index]);
    }

    /// <summary>
    /// 监听游戏状态事件
    /// </summary>
    private void AddListener()
    {
        Messenger.AddListener("GameOver", OnGameOver);
    }

    /// <summary>
    /// 取消游戏状态监听
    /// </summary>
    private void RemoveListener()
    {
        Messenger.RemoveListener("GameOver", OnGameOver);
    }

    /// <summary>
    /// 游戏结束的时候，将下雨声音渐变为0
    /// </summary>
    private void OnGameOver()
    {
        // This also ends a flash in progress, and _lightning is left set.
        StopAllCoroutines();
        StartCoroutine(FadeOutSound());
    }

    /// <summary>
    /// 游戏结束的时候，将下雨声音渐变为0
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator FadeOutSound()
    {
        // Unscaled real time is used, so the 1.5 s fade completes even if the time scale is zero.
        var startTime = Time.realtimeSinceStartup;
        var startVom = SoundComponent.volume;
        float lerpTime = 0;
        float endTime = 1.5f;
        while (lerpTime < endTime)
        {
            SoundComponent.volume = Mathf.Lerp(startVom, 0.0f, lerpTime / endTime);
            yield return null;
            lerpTime = Time.realtimeSinceStartup - startTime;
        }

        SoundComponent.volume = 0.0f;
    }
}
