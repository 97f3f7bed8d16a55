/*
 * Shakes or offsets this transform in response to Messenger events, acting only on events whose
 * ShakeType equals the one set in the inspector. Awake records the starting local position,
 * subscribes to the events and loads the missile-fire tween settings; OnDestroy unsubscribes. A
 * begin event is ignored while isShaking is set, so only one shake runs at a time. EndShake is the
 * only place that clears isShaking: it kills the tweens, stops iTween and the coroutines, and
 * restores the recorded position. It runs either on an end event or from the completion callbacks
 * of the timed shakes.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

public class CameraOffsetControl : MonoBehaviour
{
    public ShakeType shakeType;

    Transform myTransform;
    Vector3 orgPosition;

    bool isShaking = false;

    FireCameraTweenParams fireCameraTweenParams;

    void Awake()
    {
        myTransform = transform;
        orgPosition = myTransform.localPosition;
        AddListener();

        fireCameraTweenParams = Loader.ScriptableConfigLoader<FireCameraTweenParams>("FireCameraTweenParams");

    }
    private void OnDestroy()
    {
        RemoveListener();
    }

    private void AddListener()
    {
        Messenger<ShakeType>.AddListener("ShakeCameraBegin", OnShakeCameraBegin);
        Messenger<ShakeType>.AddListener("ShakeCameraEnd", OnShakeCameraEnd);
        Messenger<ShakeType, string, bool>.AddListener("MissileFireShakeCameraBegin", OnMissileFireBegin);
    }

    private void RemoveListener()
    {
        Messenger<ShakeType>.RemoveListener("ShakeCameraBegin", OnShakeCameraBegin);
        Messenger<ShakeType>.RemoveListener("ShakeCameraEnd", OnShakeCameraEnd);
        Messenger<ShakeType, string, bool>.RemoveListener("MissileFireShakeCameraBegin", OnMissileFireBegin);
    }


    private void OnShakeCameraBegin(ShakeType shakeType)
    {
        if (isShaking) { return; }
        if (shakeType != this.shakeType) { return; }
        // The flag is set before dispatch, so a handler that does nothing, such as OnLostSpeed,
        // still leaves it set until a matching end event arrives.
        isShaking = true;
        if (shakeType == ShakeType.LostSpeed)
        {
            OnLostSpeed();
        }
        else if (shakeType == ShakeType.ShootByMissile)
        {
            OnShootByMissile();
        }
        else if (shakeType == ShakeType.ShootByCannon)
        {
            OnShootByCannon();
        }
        else if (shakeType == ShakeType.CannonFire)
        {
            OnCannonFire();
        }
        else if (shakeType == ShakeType.UpSpeed)
        {
            OnUpSpeed();
        }
        else if (shakeType == ShakeType.MovieShake)
        {
            OnMovieShake();
        }
        else if (shakeType == ShakeType.MissileFire)
        {
            OnMovieShake();
        }

    }

    private void OnShakeCameraEnd(ShakeType shakeType)
    {
        if (shakeType != this.shakeType) { return; }
        EndShake();
    }

    #region shakeList
    private void OnLostSpeed()
    {

    }

    private void OnShootByMissile()
    {
        // On completion iTween sends EndShake by name to this gameObject; with ignoretimescale
        // set, the hit shake runs at full speed even when time is slowed.
        iTween.ShakePosition(gameObject, iTween.Hash(
            "time", 0.5f,
            "amount", new Vector3(2, 2, 2),
            "islocal", true,
            "oncompletetarget", gameObject,
            "oncomplete", "EndShake",
            "orienttopath", true,
            "ignoretimescale", true
        ));
    }

    private void OnShootByCannon()
    {
        iTween.ShakePosition(gameObject, iTween.Hash(
            "time", 0.2f,
            "amount", new Vector3(0.5f, 0.5f, 0.5f),
            "islocal", true,
            "oncompletetarget", gameObject,
            "oncomplete", "EndShake",
            "orienttopath", true,
            "ignoretimescale", true
        ));
    }

    private void OnCannonFire()
    {
        // Lasts 20 seconds unless it is ended sooner by the ShakeCameraEnd that ZoomCameraCombine
        // broadcasts for CannonFire when firing stops.
        iTween.ShakePosition(gameObject, iTween.Hash(
            "time", 20f,
            "amount", new Vector3(0.02f, 0.02f, 0.01f),
            "islocal", true,
            "oncompletetarget", gameObject,
            "oncomplete", "EndShake",
            "orienttopath", true,
            "ignoretimescale", false
        ));
    }

    private void OnMissileFireBegin(ShakeType shakeType, string planeCode, bool isLeft)
    {
        // Does nothing if the config asset failed to load, and returns before isShaking is
        // touched.
        if (!fireCameraTweenParams)
        {
            return;
        }
        if (isShaking) { return; }
        if (shakeType != this.shakeType) { return; }
        isShaking = true;

        CameraSettingOnMissileFire setting = fireCameraTweenParams.GetSettingOnMissileFire(planeCode);

        // Mirrors the horizontal kick: fire from the left uses offsetX and fire from the right
        // uses its negation.
        float offsetX = isLeft ? setting.offsetX : -setting.offsetX;
        float offsetY = setting.offsetY;
        float recoverTime = setting.recoverTime;

        DOTween.Kill(gameObject);
        // Kicks the camera in its own space, then tweens its local position to Vector3.zero over
        // recoverTime and calls EndShake, which sets orgPosition.
        transform.Translate(offsetX, offsetY, 0, Space.Self);
        transform.DOLocalMove(Vector3.zero, recoverTime).OnComplete(EndShake).SetAutoKill();
    }

    private void OnUpSpeed()
    {
        // Loops with no completion callback, so only a ShakeCameraEnd for UpSpeed stops it.
        iTween.ShakePosition(gameObject, iTween.Hash(
            "time", 10,
            "amount", new Vector3(0.04f, 0.04f, 0.04f),
            "islocal", true,
            "oncompletetarget", gameObject,
            "orienttopath", true,
            "looptype", iTween.LoopType.loop,
            "ignoretimescale", false
        ));
    }

    private void OnMovieShake()
    {
        // Stopping the coroutine by name first keeps a single MovieShake running.
        StopCoroutine("MovieShake");
        StartCoroutine("MovieShake");
    }

    IEnumerator MovieShake()
    {
        float scale = 0.1f;
        while (true)
        {
            // Writes localPosition outright, not relative to orgPosition, with amplitude 0.1 and
            // rates of 4, 2 and 1 radians per second on x, y and z. The loop never ends, so only
            // StopAllCoroutines in EndShake halts it.
            float xPos = scale * Mathf.Sin(Time.time * 4);
            float yPos = scale * Mathf.Sin(Time.time * 2);
            float zPos = scale * Mathf.Sin(Time.time * 1);
            myTransform.localPosition = new Vector3(xPos, yPos, zPos);
            yield return null;
        }

    }

    IEnumerator FlyShake()
    {
        if (shakeType == ShakeType.NormalFly)
        {
            // Repeats only while timeScale is exactly 1: each pass runs a 2-second shake, then
            // waits 2.1 to 3.0 real seconds before stopping it.
            while (Time.timeScale == 1.0f)
            {
                float randomTime = UnityEngine.Random.Range(2.1f, 3.0f);
                isShaking = true;
                iTween.ShakePosition(gameObject, iTween.Hash(
                    "time", 2,
                    "amount", new Vector3(0.008f, 0.008f, 0.008f),
                    "islocal", true,
                    "oncompletetarget", gameObject,
                    "orienttopath", true,
                    "looptype", iTween.LoopType.none,
                    "ignoretimescale", false
                ));

                randomTime = UnityEngine.Random.Range(2.1f, 3.0f);
                float nowtime = Time.realtimeSinceStartup;
                while ((Time.realtimeSinceStartup - nowtime) < randomTime)
                {
                    yield return null;
                }
                iTween.Stop(gameObject);
                yield return null;
            }

        }

    }
    #endregion
    private void EndShake()
    {
        // Ignores repeated calls, so an end event that arrives with no shake running leaves the
        // position untouched.
        if (!isShaking) { return; }
        DOTween.Kill(gameObject);
        iTween.Stop(gameObject);
        myTransform.localPosition = orgPosition;
        isShaking = false;
        StopAllCoroutines();
    }

}
