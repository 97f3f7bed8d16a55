/*
 * Holds one instance of each aerobatic routine and sends Init, Prepare and Update to the one
 * matching playerControl.AerobaticType. Any type other than Climbout or Flipflop goes to the
 * horizontal roll.
 */
using UnityEngine;


public class AerobaticsManager
{
    // 代码逻辑对象实例化， 不是游戏对象动态生成

    AerobaticHorizRoll horizRoll = new AerobaticHorizRoll();
    AerobaticFlipFlop flipFlop = new AerobaticFlipFlop();
    AerobaticClimbout climbout = new AerobaticClimbout();

    PlayerControl5 playerControl;

    /// <summary>
    /// Only passed on to flipFlop.Prepare.
    /// </summary>
    public bool IsHorizontalLeft;

    public void Init(ExecuteOrder executeOrder)
    {
        playerControl = executeOrder.playerControl;

        playerControl.AerobaticLastStep = false;

        flipFlop.Init(executeOrder);
        horizRoll.Init(executeOrder);
        climbout.Init(executeOrder);

    }

    public void Prepare()
    {
        if (playerControl.AerobaticLastStep)
        {
            // reset all same aerobatic  so they can't be mixed with each other
            horizRoll.ResetEnd(false);
            flipFlop.ResetEnd(false);
            climbout.ResetEnd(false);
        }

        // Update picks the routine by the same test, so it runs the routine prepared here as long
        // as the type is unchanged.
        if (playerControl.AerobaticType == AerobaticType.Climbout)
        {
            climbout.Prepare();
        }
        else if (playerControl.AerobaticType == AerobaticType.Flipflop)
        {
            flipFlop.Prepare(IsHorizontalLeft);
        }
        else
        {
            horizRoll.Prepare();
        }

    }

    public void Update()
    {
        if (playerControl.AerobaticType == AerobaticType.Climbout)
        {
            climbout.Update();
        }
        else if (playerControl.AerobaticType == AerobaticType.Flipflop)
        {
            flipFlop.Update();
        }
        else
        {
            horizRoll.Update();
        }
    }
}
