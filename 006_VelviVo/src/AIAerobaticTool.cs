/*
 * Runs one frame of an aerobatic maneuver on an AIEntity, so DoAerobatic must be called every
 * frame until the maneuver finishes itself. Each maneuver keeps its accumulated rotation in
 * entity.specialRotated and eases it with Mathf.SmoothDamp toward a target beyond the stopping
 * angle, clamping the final step so the applied rotation ends exactly on the stop. After the
 * rotation, some maneuvers hold for one second or realign to entity.balanceRotateQua.
 * setSpecialMoveReset then clears the shared maneuver state and lastAerobaticFinishTime is
 * stamped. The SmoothDamp velocities live in entity.specialRotateVelocity, so they carry over
 * between frames and must be zeroed between maneuvers.
 */
using UnityEngine;
using System;

public class AIAerobaticTool
{
	/// <summary>
	/// Dispatches on the type. Any value other than left, right, back or rapidBack falls through to
	/// DoTop.
	/// </summary>
	public static void DoAerobatic (ref AIEntity entity, AIAerobaticType command)
	{
		switch (command)
		{
			case AIAerobaticType.left:
				DoLeft (ref entity);
				break;
			
			case AIAerobaticType.right:
				DoRight (ref entity);
				break;
			
			case AIAerobaticType.back:
				DoBack (ref entity);
				break;
			
			case AIAerobaticType.rapidBack:
				DoRapidBack (ref entity);
				break;
			
			default:
				DoTop (ref entity);
				break;
		}
	}
	
    /// <summary>
    /// 向左翻滚"720度"飞行=》像传球的样子
    /// </summary>
    public static void DoLeft (ref AIEntity entity)
    {
    	float angles = 0;
        Transform tfrom = entity.AIObj.transform;

        // Easing toward 810 rather than 720 means SmoothDamp is still moving at speed when it
        // reaches 720. For example, at 715 a result of 722 is clamped to a 5 degree step, so the
        // model ends exactly two turns from its start.
        if (entity.specialRotated.z <= 720) {
            // 让角度缓降到720度
            float value = Mathf.SmoothDamp (entity.specialRotated.z, 810, ref entity.specialRotateVelocity.z, 1);
            if (value >= 720) {
                angles = 720 - entity.specialRotated.z;
            } else {
                angles = value - entity.specialRotated.z;
            }

            // The unclamped value is stored, so any result above 720 sends the next frame into the
            // finishing branch.
            entity.specialRotated.z = value;

            // Only the model transform rolls. The root transform keeps its orientation, and
            // DoRight mirrors this roll with a negative angle.
            entity.fighterTF.Rotate (0, 0, angles);

            // 360度后持续飞行一段时间减速
            if (entity.specialRotated.z <= 360) {
                // Speed eases toward 200 during the first 360 degrees and toward 0 after that. The
                // y slot of specialRotateVelocity is the SmoothDamp velocity for speed, not for
                // rotation.
                entity.horizSpeed = Mathf.SmoothDamp (entity.horizSpeed, 200, ref entity.specialRotateVelocity.y, 0.5f);
            } else {
                entity.horizSpeed = Mathf.SmoothDamp (entity.horizSpeed, 0, ref entity.specialRotateVelocity.y, 0.5f);
            }
            // Slides the root along its local negative x axis, so the plane drifts left while the
            // model rolls.
            tfrom.Translate (-entity.horizSpeed * Time.deltaTime, 0, 0);
        } else {
            entity.horizSpeed = 0;
            // The lateral speed is zeroed before the reset, so the drift stops as soon as the roll
            // completes.
            setSpecialMoveReset (ref entity);
            entity.lastAerobaticFinishTime = Time.time;
        }
    }

    /// <summary>
    /// 向右翻滚"720度"飞行=》像扔球的样子
    /// </summary>
    public static void DoRight (ref AIEntity entity)
    {
    	float angles = 0;
        Transform tfrom = entity.AIObj.transform;

        if (entity.specialRotated.z <= 720) {
            // 让角度缓降到720度
            float value = Mathf.SmoothDamp (entity.specialRotated.z, 810, ref entity.specialRotateVelocity.z, 1);
            if (value >= 720) {
                angles = 720 - entity.specialRotated.z;
            } else {
                angles = value - entity.specialRotated.z;
            }

            entity.specialRotated.z = value;

            entity.fighterTF.Rotate (0, 0, -angles);

            // 360度后持续飞行一段时间减速
            if (entity.specialRotated.z <= 360) {
                entity.horizSpeed = Mathf.SmoothDamp (entity.horizSpeed, 200, ref entity.specialRotateVelocity.y, 0.5f);
            } else {
                entity.horizSpeed = Mathf.SmoothDamp (entity.horizSpeed, 0, ref entity.specialRotateVelocity.y, 0.5f);
            }
            // The drift mirrors DoLeft and goes along positive local x. Stamping the finish time
            // before or after the reset gives the same result, because the reset does not touch
            // that field.
            tfrom.Translate (entity.horizSpeed * Time.deltaTime, 0, 0);
        } else {
            entity.horizSpeed = 0;
            entity.lastAerobaticFinishTime = Time.time;
            setSpecialMoveReset (ref entity);
        }
    }

    /// <summary>
    /// 决死向上飞机头垂直到天空，是眼睛平面垂直到地面
    /// </summary>
    public static void DoTop (ref AIEntity entity)
    {
        Transform tfrom = entity.AIObj.transform;
        // Pitches the root transform nose-up by 70 degrees, easing toward 90 with a 0.5 second
        // smooth time. The pitch is negative about local x because Unity pitches nose-down for
        // positive x.
        if (entity.specialRotated.x <= 70) {
            // 让角度缓降到70度
            float value = Mathf.SmoothDamp (entity.specialRotated.x, 90, ref entity.specialRotateVelocity.x, 0.5f);
            float angles = 0;
            if (value >= 70) {
                angles = 70 - entity.specialRotated.x;
            } else {
                angles = value - entity.specialRotated.x;
            }

            entity.specialRotated.x = value;

            tfrom.Rotate (-angles, 0, 0);

            // Only the frame that carries the stored angle past 70 stamps verticalSpeedStartTime,
            // which starts the one-second hold checked below.
            if (entity.specialRotated.x > 70) {
                entity.verticalSpeedStartTime = Time.time;
            }
        } else {
            // During the hold the plane keeps its climb attitude with no further rotation. The
            // maneuver resets on the first frame after the hold ends.
            if (!isVerticalSpeedStaticTime (ref entity)) {
                setSpecialMoveReset (ref entity);
                entity.lastAerobaticFinishTime = Time.time;
            }
        }
    }

    /// <summary>
    /// 向后仰头飞
    /// </summary>
    public static void DoBack (ref AIEntity entity)
    {
        float angles = 0;
        Transform tfrom = entity.AIObj.transform;
        // Loops the root transform backward through 180 degrees, easing toward 270 with a
        // one-second smooth time.
        if (entity.specialRotated.x <= 180) {
            // 让角度缓降到180度
            float value = Mathf.SmoothDamp (entity.specialRotated.x, 270, ref entity.specialRotateVelocity.x, 1);
            if (value >= 180) {
                angles = 180 - entity.specialRotated.x;
            } else {
                angles = value - entity.specialRotated.x;
            }

            entity.specialRotated.x = value;

            tfrom.Rotate (-angles, 0, 0);

            if (entity.specialRotated.x > 180) {
                // Crossing 180 arms the realignment step and starts a one-second hold before it
                // begins.
                entity.isAutoAdjustOver = false;
                entity.verticalRotateStartTime = Time.time;
            }
        } else {
            if (!isVerticalRotateStaticTime (ref entity)) {
                if (!entity.isAutoAdjustOver) {
                    // Each frame eases the model roll back to zero and turns the root toward
                    // balanceRotateQua at up to 120 degrees per second. Both must be within 0.5
                    // degrees before the maneuver is marked aligned, and the next frame performs
                    // the reset.
                    autoAdjustModel (ref entity, 0.3f);
                    autoAdjustPlayer2 (ref entity, 120f);

                    Transform modelTf = entity.fighterTF;
                    float moveAngle = Quaternion.Angle (tfrom.rotation, entity.balanceRotateQua);
                    if (Mathf.Abs (Mathf.DeltaAngle (modelTf.localEulerAngles.z, 0)) < 0.5f && moveAngle < 0.5f) {
                        entity.isAutoAdjustOver = true;
                    }
                } else {
                    setSpecialMoveReset (ref entity);
                    entity.lastAerobaticFinishTime = Time.time;
                    // setSpecialMoveReset leaves autoAdjustVelocity alone, so it is zeroed here so
                    // the next realignment starts from rest.
                    entity.autoAdjustVelocity = Vector3.zero;
                }
            }
        }
    }
    
    /// <summary>
    /// 决死向后仰头飞
    /// </summary>
    public static void DoRapidBack (ref AIEntity entity)
    {
        float angles = 0;
        Transform tfrom = entity.AIObj.transform;
        Transform targetTrans = entity.targetTransform;
        // With no target the method returns without changing anything, and the maneuver makes no
        // progress.
        if (targetTrans == null) {
            return;
        }
        // rapidBackTime is used as an angle limit in degrees. The loop eases toward 325 with a 2.5
        // second smooth time and stops at 235.
        float rapidBackTime = 235;
        if (entity.specialRotated.x <= rapidBackTime) {
            // 让角度缓降到rapidBackTime度
            float value = Mathf.SmoothDamp (entity.specialRotated.x, rapidBackTime + 90, ref entity.specialRotateVelocity.x, 2.5f);
            if (value >= rapidBackTime) {
                angles = rapidBackTime - entity.specialRotated.x;
            } else {
                angles = value - entity.specialRotated.x;
            }

            entity.specialRotated.x = value;

            tfrom.Rotate (-angles, 0, 0);

            // If the nose comes within 10 degrees of the direction to the target, the loop is cut
            // short. The stored angle is forced just past the limit so the next frame goes
            // straight to realignment.
            if (Vector3.Angle (tfrom.forward, targetTrans.position - tfrom.position) < 10) {
                entity.isAutoAdjustOver = false;
                entity.verticalRotateStartTime = Time.time;
                
                entity.specialRotated.x = rapidBackTime + 0.1f;
                return;
            }
            
            if (entity.specialRotated.x > rapidBackTime) {
                entity.isAutoAdjustOver = false;
                entity.verticalRotateStartTime = Time.time;
            }
        } else {
            // Unlike DoBack, realignment starts immediately after the loop with no one-second
            // hold.
            if (!entity.isAutoAdjustOver) {
                autoAdjustModel (ref entity, 0.3f);
                autoAdjustPlayer2 (ref entity, 120f);

                Transform modelTf = entity.fighterTF;
                float moveAngle = Quaternion.Angle (tfrom.rotation, entity.balanceRotateQua);
                if (Mathf.Abs (Mathf.DeltaAngle (modelTf.localEulerAngles.z, 0)) < 0.5f && moveAngle < 0.5f) {
                    entity.isAutoAdjustOver = true;
                }
            } else {
                setSpecialMoveReset (ref entity);
                entity.lastAerobaticFinishTime = Time.time;
                entity.autoAdjustVelocity = Vector3.zero;
            }
        }
    }
    
    /// <summary>
    /// Zeroes the rotation accumulators and their velocities and clears the aerobatic, locked and
    /// firing flags. It does not clear autoAdjustVelocity or stamp lastAerobaticFinishTime; callers
    /// do that where needed.
    /// </summary>
    public static void setSpecialMoveReset (ref AIEntity entity)
    {
        entity.specialRotated     = Vector3.zero;
        entity.specialRotateVelocity = Vector3.zero;
        entity.isInAerobatic         = false;
        entity.isBeLocked            = false;
        entity.isBeFiring            = false;
        entity.beFiringDistanceSqrm  = 0;
        AIUtilities.beCannonFireReset (ref entity);
    }

	#region 协调摇头
    /// <summary>
    /// 是否可以搜索特技后仰摇头
    /// </summary>
    public static bool CanSearchSpecialBack (ref AIEntity srcEntity)
    {
        // The roll is made at most once every 2 seconds, and the time is stamped whether or not
        // the roll succeeds. For example, intelligent 7 gives a chance of 0.7 per roll.
        if (Time.time - srcEntity.lastSearchSpecialBackTime > 2) {
            srcEntity.lastSearchSpecialBackTime = Time.time;
            
            // 智能评级就是乘以10的系数（也就是智能评级10,几率也是100%），
            // 几率需要乘以一个0.1的系数降低到实际概率
            float prob = srcEntity.intelligent * 0.1f;
            if (UnityEngine.Random.value < prob) {
                return true;
            }
        }
        
        return false;
    }
     /// <summary>
     /// 协调摇头调整模型到飞机本身水平位置
     /// </summary>
    private static void autoAdjustModel (ref AIEntity entity, float needTime)
    {
        Transform modelTf = entity.fighterTF;
        // SmoothDampAngle takes the short way around the circle. A roll of 350 eases up to 360
        // instead of turning back through 180. needTime is the smooth time in seconds.
        Vector3 rotateAngle = modelTf.localEulerAngles; 
        rotateAngle.z = Mathf.SmoothDampAngle (rotateAngle.z, 0, ref entity.autoAdjustVelocity.z, needTime);
        modelTf.localRotation = Quaternion.Euler (rotateAngle);
    }

    /// <summary>
    /// 协调摇头调整玩家的角度
    /// </summary>
    private static void autoAdjustPlayer2 (ref AIEntity entity, float needTime)
    {
        Transform tfrom = entity.AIObj.transform;
        Quaternion smoothRotation = entity.balanceRotateQua;
        // needTime is used as a rate in degrees per second. At 120 and 60 frames per second, the
        // root turns at most 2 degrees per frame toward the balance rotation.
        tfrom.rotation = Quaternion.RotateTowards (tfrom.rotation, smoothRotation, Time.deltaTime * needTime);
    }
        
    /// <summary>
    /// 是否是摇头静止时间
    /// </summary>
    private static bool isVerticalRotateStaticTime (ref AIEntity entity)
    {
        const float staticTime = 1;
        // Returns true during the first second after verticalRotateStartTime.
        if (entity.verticalRotateStartTime + staticTime > Time.time) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 是否是直冲运动静止时间
    /// </summary>
    private static bool isVerticalSpeedStaticTime (ref AIEntity entity)
    {
        const float staticTime = 1;
        // Returns true during the first second after verticalSpeedStartTime, which DoTop uses as
        // its climb hold.
        if (entity.verticalSpeedStartTime + staticTime > Time.time) {
            return true;
        }
        return false;
    }
	#endregion// 协调摇头
}
