/*
 * Every frame, and also in the editor because of ExecuteInEditMode, copies the target's world
 * Euler angles onto the follower, keeping the follower's own angle on each axis flagged as
 * ignored. The setup methods make this object the follower and choose which axes follow.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowRotation : MonoBehaviour
{
    public Transform target;
    public Transform follower;
    public bool ignoreAngleX = false;
    public bool ignoreAngleY = false;
    public bool ignoreAngleZ = false;

    void Update ()
    {
        if(target == null || follower == null) {
            return;
        }

        Vector3 newAngle = target.eulerAngles;
        // For ignored axes, the follower keeps its current world angle, so only the unflagged axes
        // track the target.
        Vector3 oldAngle = follower.eulerAngles;
        if(ignoreAngleX) {
            newAngle.x = oldAngle.x;
        }
        if(ignoreAngleY) {
            newAngle.y = oldAngle.y;
        }
        if(ignoreAngleZ) {
            newAngle.z = oldAngle.z;
        }

        follower.eulerAngles = newAngle;
    }


    public void FollowCompletely(Transform targetTrans)
    {
        target = targetTrans;
        follower = this.transform;

        ignoreAngleX = false;
        ignoreAngleY = false;
        ignoreAngleZ = false;
    }

    /// <summary>
    /// A turret follows only the Y angle (yaw).
    /// </summary>
    public void SetTurretFollow(Transform targetTrans) {
        target = targetTrans;
        follower = this.transform;

        ignoreAngleX = true;
        ignoreAngleY = false;
        ignoreAngleZ = true;
    }

    /// <summary>
    /// A barrel follows only the X angle (pitch).
    /// </summary>
    public void SetBarrelFollow(Transform targetTrans) {
        target = targetTrans;
        follower = this.transform;

        ignoreAngleX = false;
        ignoreAngleY = true;
        ignoreAngleZ = true;
    }
}
