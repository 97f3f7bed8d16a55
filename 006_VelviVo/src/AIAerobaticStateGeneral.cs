/*
 * Runs a chance-based evasive manoeuvre once the plane has been locked for a reaction delay. A
 * static table of commands with weights is turned into cumulative thresholds once, at type
 * initialisation. Each frame, AIExcute either continues an active manoeuvre or checks lock state
 * and delay. On a successful roll it picks a command by weighted random choice and stores a
 * balance rotation the same way as the base class.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIAerobaticStateGeneral : AIAerobaticState
{
    #region static

    /// <summary>
    /// Shared by every instance; after the static constructor it holds cumulative upper bounds, not
    /// raw weights.
    /// </summary>
    private static List<AIAerobaticCmd> aerobaticCmdList;

    static AIAerobaticStateGeneral()
    {
        aerobaticCmdList = new List<AIAerobaticCmd>();

        aerobaticCmdList.Clear();
        aerobaticCmdList.Add(new AIAerobaticCmd(AIAerobaticType.left,  0.35f));
        aerobaticCmdList.Add(new AIAerobaticCmd(AIAerobaticType.right, 0.35f));
        aerobaticCmdList.Add(new AIAerobaticCmd(AIAerobaticType.back,  0.2f));
        aerobaticCmdList.Add(new AIAerobaticCmd(AIAerobaticType.top,   0.1f));

        // Must run after all Adds, because it rewrites weights in list order.
        ModifyCmdListPropValue(aerobaticCmdList);
    }

    // 将各指令的概率累加，转换为区间上限
    private static void ModifyCmdListPropValue(List<AIAerobaticCmd> cmdList)
    {
        // Example: weights 0.35, 0.35, 0.2, 0.1 become 0.35, 0.7, 0.9, 1.0, so each entry's band
        // is from the previous bound up to its own.
        int commandCount = cmdList.Count;
        float prevValue = 0f;
        for (int i = 0; i < commandCount; ++i)
        {
            prevValue += cmdList[i].prop;
            cmdList[i].prop = prevValue;
        }
    }

    #endregion

    public override void AIEnter(AIEntity entity)
    {
    }

    /// <summary>
    /// Returns true while a manoeuvre is running, and false otherwise.
    /// </summary>
    public override bool AIExcute(ref AIEntity entity)
    {
        if (entity.isInAerobatic)
        {
            DoAerobaticMove(ref entity);
            return true;
        }

        // The lock time is stamped only on the first frame of a lock, because isBeLocked stays set
        // afterwards.
        if (AIUtilities.BeLocked(ref entity) && !entity.isBeLocked)
        {
            entity.aerobaticAwareTime = Time.time;
            entity.isBeLocked = true;
        }

        // Example: aware at 10.0 s with a 0.5 s delay means the roll is first tried after 10.5 s.
        if (entity.isBeLocked &&
            entity.aerobaticAwareTime + entity.aerobaticReactDelay < Time.time)
        {
            if (NeedAerobaticMove(entity.enterAerobaticProb))
            {
                InitAerobaticMove(ref entity);
            }
            else
            {
                AIAerobaticTool.setSpecialMoveReset(ref entity);
            }
        }

        return false;
    }

    public override void AIExit(AIEntity entity)
    {
    }

    private void InitAerobaticMove(ref AIEntity entity)
    {
        entity.isInAerobatic = true;

        entity.currentSpecialBehaviour = ChooseAerobaticCmd();

        Transform srcTF = entity.AIObj.transform;

        entity.balanceRotate = (srcTF.rotation * Quaternion.Euler(180f, 0f, 0)).eulerAngles + new Vector3(0f, 0f, 180f);

        entity.balanceRotateQua = Quaternion.Euler(entity.balanceRotate);
    }

    // 是否需要机动
    private bool NeedAerobaticMove(float specialProp)
    {
        // Succeeds with probability specialProp; 0 almost never passes and 1 always passes.
        if (Random.value > (1f - specialProp)) return true;

        return false;
    }

    // 执行机动
    private void DoAerobaticMove(ref AIEntity entity)
    {
        AIAerobaticTool.DoAerobatic(ref entity, entity.currentSpecialBehaviour.command);
    }

    // 选择机动的指令
    private AIAerobaticCmd ChooseAerobaticCmd()
    {
        AIAerobaticCmd result = null;

        // Example: value 0.8 falls in [0.7, 0.9), so the back command is chosen.
        float value = Random.value;
        int count = aerobaticCmdList.Count;
        for (int i = 0; i < count; ++i)
        {
            AIAerobaticCmd command = aerobaticCmdList[i];
            float prevValue = command.prop;
            float nextValue = 0f;
            if (i != 0)
            {
                AIAerobaticCmd preCommand = aerobaticCmdList[i - 1];
                nextValue = preCommand.prop;
            }
            if (value < prevValue && value >= nextValue)
            {
                result = command;
                break;
            }
        }

        // Catches a value at or above the last bound, such as exactly 1 or a float sum just under
        // 1, by using the last command.
        if (result == null && count > 0)
        {
            result = aerobaticCmdList[count - 1];
        }

        return result;
    }
}
