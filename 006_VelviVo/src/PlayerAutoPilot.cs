/*
 * Steers the player back when it strays beyond a square horizontal limit or above a maximum
 * height. Update is skipped while paused or during the entry animation. Otherwise it starts
 * piloting when the player is out of bounds and not in an aerobatic: it disables ExecuteOrder and
 * fixes a level heading toward the centre point. While piloting, it smooth-damps the aircraft
 * toward the centre, levels the model's roll, turns toward the heading, and returns the camera
 * offset and zoom to neutral. Piloting ends once at least 2.5 seconds have passed and the player
 * is back in bounds, which re-enables ExecuteOrder.
 */
using UnityEngine;
using Dravinix;

public class PlayerAutoPilot : MonoBehaviour
{
    private Transform carmeraOffsetTF;
    private Transform modelTF;
    private ExecuteOrder executeOrder;
    private PlayerControl5 playerControl;
    private ZoomCameraCombine zoomCameraCombine;

    /// <summary>
    /// This is the target the autopilot steers toward; StartOfPlayerAutoPilot copies it into
    /// _realCenterPoint, adjusting the height on the ocean terrain.
    /// </summary>
    public static readonly Vector3 CenterPoint = new (0f, 1500f, 0f);
    private static float AutoPilotingPersistTime = 2.5f;
    /// <summary>
    /// The bounds are a square, checked per axis on |x| and |z|, not a radius: 7200 normally, and
    /// HorizLimitAirBase in ShuiJing mode.
    /// </summary>
    private static float HorizLimit = 7200f;
    private static float HorizLimitAirBase = 10000f;
    private static float MaxHeigh = 4500f;
    /// <summary>
    /// SmoothDamp times, in seconds, for the aircraft's horizontal position and for the camera zoom
    /// offsets.
    /// </summary>
    private static float PlayerPilotPositionTime = 10f;
    private static float CameraPilotPositionTim = 1f;

    private float _startTime;
    private Quaternion _destQua;
    private Vector3 _realCenterPoint;
    private Vector3 _playerPositionVelocity = Vector3.zero;
    private Vector3 _cameraPositionVelocity = Vector3.zero;
    private Vector3 _fighterLocalVelocity = Vector3.zero;

    [ShowInInspector()]
    public bool IsAutoPiloting { get; private set; }

    void Update()
    {
        if(TimeEx.IsPaused)
        {
            return;
        }

        if(EnterAnimMgr.Inst.IsPlaying)
        {
            return;
        }

        // Short-circuiting means the bounds check, and the on-screen message it shows, only runs
        // here when not already piloting and not in an aerobatic.
        if (IsCanDoAutoPoliting() && IsInAutoPolitingCondition())
        {
            StartAutoPiloting();
            Messenger<bool>.Broadcast(Messengers.MessegersType.ShowAutopilot, true);
        }

        if (IsAutoPiloting)
        {
            // Piloting lasts at least 2.5 seconds and then ends on the first frame back within
            // bounds; position and rotation still run on that last frame.
            if (_startTime + AutoPilotingPersistTime < Time.time && !IsInAutoPolitingCondition())
            {
                EndAutoPiloting();
                Messenger<bool>.Broadcast(Messengers.MessegersType.ShowAutopilot, false);
            }

            DoPosition();
            DoRotate();
        }
    }

    /// <summary>
    /// Has to run before the first unpaused Update, which reads playerControl through
    /// IsCanDoAutoPoliting.
    /// </summary>
    public void StartOfPlayerAutoPilot()
    {
        IsAutoPiloting = false;
        _fighterLocalVelocity = Vector3.zero;
        _playerPositionVelocity = Vector3.zero;
        _cameraPositionVelocity = Vector3.zero;
        executeOrder = GetComponent<ExecuteOrder>();
        modelTF = executeOrder.FightRotate;
        carmeraOffsetTF = executeOrder.cameraOffsetTF;
        zoomCameraCombine = executeOrder.zoomCameraCombine;
        playerControl = executeOrder.playerControl;

        _realCenterPoint = CenterPoint;

        if(BattleContext.TerrainName == TerrainName.ocean)
        {
            // On the ocean, the target height moves 60% of the way to MaxHeigh: 1500 + (4500 -
            // 1500) * 0.6 = 3300.
            _realCenterPoint.y += (MaxHeigh - _realCenterPoint.y) * 0.6f;
        }
    }

    private static bool IsOutHorizLimit(Vector3 pos)
    {
        if (BattleContext.GameMode == Dravinix.Base.EF5.GameMode.ShuiJing)
        {
            if (Mathf.Abs(pos.x) > HorizLimitAirBase || Mathf.Abs(pos.z) > HorizLimitAirBase)
            {
                return true;
            }
        }
        else
        {
            if (Mathf.Abs(pos.x) > HorizLimit || Mathf.Abs(pos.z) > HorizLimit)
            {
                return true;
            }
        }

        return false;
    }

    private void DoPosition()
    {
        AutoPilotPosition();
        AutoPilotCameraPosition();
    }

    private void DoRotate()
    {
        AutoPilotRotation();
        AutoPilotCameraRotation();
    }

    private bool IsInAutoPolitingCondition()
    {
        if (IsOutHorizLimit(transform.position))
        {
            // Returning true also shows the matching message, each time the check finds the player
            // out of bounds.
            TextManager.Inst.ShowAutoPilotInfo(LanguageManager.GetValue("Too Far"));
            return true;
        }

        if (transform.position.y >= MaxHeigh)
        {
            TextManager.Inst.ShowAutoPilotInfo(LanguageManager.GetValue("Too High"));
            return true;
        }

        return false;
    }

    private bool IsCanDoAutoPoliting()
    {
        return !IsAutoPiloting && !playerControl.IsAerobatic;
    }

    private void StartAutoPiloting()
    {
        if (!IsAutoPiloting)
        {
            IsAutoPiloting = true;
            // Disabling ExecuteOrder hands control to this component until EndAutoPiloting enables
            // it again.
            executeOrder.enabled = false;
            _playerPositionVelocity = Vector3.zero;
            _cameraPositionVelocity = Vector3.zero;
            _startTime = Time.time;

            // Using the centre's own height flattens the direction, so the target heading is level
            // and points at the centre in the horizontal plane.
            var destForwardDir = _realCenterPoint - new Vector3(transform.position.x, _realCenterPoint.y, transform.position.z);
            _destQua = Quaternion.LookRotation(destForwardDir, Vector3.up);
        }
    }

    private void AutoPilotPosition()
    {
        var pos = transform.position;
        pos.x = Mathf.SmoothDamp(pos.x, _realCenterPoint.x, ref _playerPositionVelocity.x, PlayerPilotPositionTime);
        // Height uses a quarter of the horizontal time, 2.5 s against 10 s, so altitude recovers
        // faster than horizontal position.
        pos.y = Mathf.SmoothDamp(pos.y, _realCenterPoint.y, ref _playerPositionVelocity.y, PlayerPilotPositionTime * 0.25f);
        pos.z = Mathf.SmoothDamp(pos.z, _realCenterPoint.z, ref _playerPositionVelocity.z, PlayerPilotPositionTime);

        transform.position = pos;
       
    }

    private void AutoPilotCameraPosition()
    {
        // Pulls both zoom offsets back to 0; the x and y of _cameraPositionVelocity carry the
        // SmoothDamp state for right and up.
        zoomCameraCombine.CurrentZoomRight = Mathf.SmoothDamp(zoomCameraCombine.CurrentZoomRight, 0, ref _cameraPositionVelocity.x, CameraPilotPositionTim);
        zoomCameraCombine.CurrentZoomUp = Mathf.SmoothDamp(zoomCameraCombine.CurrentZoomUp, 0, ref _cameraPositionVelocity.y, CameraPilotPositionTim);
    }

    private void AutoPilotRotation()
    {
        // Turns toward the stored heading at 50 degrees per second, while SmoothDampAngle levels
        // the model's roll over about 1 s and handles the wrap past 360.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, _destQua, Time.deltaTime * 50);
        Vector3 destRot = modelTF.localEulerAngles;
        destRot.z = Mathf.SmoothDampAngle(destRot.z, 0, ref _fighterLocalVelocity.z, 1f);
        modelTF.localRotation = Quaternion.Euler(destRot);
    }

    private void AutoPilotCameraRotation()
    {
        Quaternion cameraOffsetRot = carmeraOffsetTF.localRotation;
        // The offset rotation returns to identity at 30 degrees per second; the position lerps
        // with a factor of deltaTime * 30, about half the remaining distance per frame at 60 fps.
        carmeraOffsetTF.localRotation = Quaternion.RotateTowards(cameraOffsetRot, Quaternion.identity, Time.deltaTime * 30);
        carmeraOffsetTF.localPosition = Vector3.Lerp(carmeraOffsetTF.localPosition, Vector3.zero, Time.deltaTime * 30);
    }

    /// <summary>
    /// Restores ExecuteOrder and hides the message; the ShowAutopilot broadcast is sent only from
    /// Update.
    /// </summary>
    public void EndAutoPiloting()
    {
        IsAutoPiloting = false;
        executeOrder.enabled = true;
        TextManager.Inst.DismissAutoPilotInfo();
    }
}
