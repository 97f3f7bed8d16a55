/*
 * Produces one steering value per frame in Output: zero during the entry animation, otherwise
 * joystick or device acceleration per the player's setting, with Y flipped when inverted. The
 * execution order puts this Update ahead of default-order scripts.
 */
using Dravinix;
using UnityEngine;

[DefaultExecutionOrder(int.MinValue)]
public class ControlInputMgr : MonoSingleton<ControlInputMgr>
{
    public TouchJoyStick JoyStick;
    public Vector2 Output;

    private void Update()
    {
        //开场动画期间不受控制
        if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying)
        {
            Output = Vector3.zero;
            return;
        }

        if (ProfileMgr.LocalUserProfile.GetBattleRealControlPad(BattleContext.GameMode))
        {
            if (JoyStick == null)
            {
                // Looked up lazily and cached; while no joystick exists, Output keeps its previous
                // value.
                JoyStick = FindObjectOfType<TouchJoyStick>();
            }
            if (JoyStick != null)
            {
                Output = JoyStick.Output;
            }
        }
        else
        {
            FlightAcceleration.OnUpdate();
            Output = FlightAcceleration.currentAcceleration;
        }

        if (ProfileMgr.LocalUserProfile.IsRevertY)
        {
            Output.y = -Output.y;
        }
    }

    protected override void Construct()
    {

    }

    protected override void Release()
    {

    }
}
