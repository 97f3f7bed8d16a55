/*
 * Sets an AI plane into an aerobatic manoeuvre and stores a balance rotation derived from its
 * current orientation.
 */
using UnityEngine;

public abstract class AIAerobaticState : AIGlobalState
{
    public static void StartAerobaticMove(AIEntity entity, AIAerobaticType commandStr)
    {
        entity.isInAerobatic = true;

        entity.currentSpecialBehaviour = new AIAerobaticCmd(commandStr);

        Transform srcTF = entity.AIObj.transform;
        // Flips the current rotation 180° about local X, then adds 180° of roll, keeping both
        // Euler and quaternion forms.
        entity.balanceRotate = (srcTF.rotation * Quaternion.Euler(180f, 0f, 0)).eulerAngles + new Vector3(0f, 0f, 180f);
        entity.balanceRotateQua = Quaternion.Euler(entity.balanceRotate);
    }
}
