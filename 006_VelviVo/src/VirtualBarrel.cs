/*
 * Turns a turret and barrel toward world positions and picks the muzzle transforms that shots
 * leave from. With Separate set and a turret present, the turret yaws only and the barrel then
 * aims fully; otherwise only the barrel rotates. Each call turns at most rotateSpeed degrees per
 * second of Time.smoothDeltaTime. SetBarrelModel switches to a child named turretN and rebuilds
 * the muzzle list that GetUsableFirePoint draws from randomly or in turn. Awake creates the helper
 * transform that SetBarrelModel and AimAtTargetPos use, so it must run before them.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class VirtualBarrel : MonoBehaviour
{
	private const bool LIMIT_VIEW = false;
	public Transform turretTrans;
	
	public Transform barrelTrans;
	
	public Transform muzzleTrans;
	/// <summary>
	/// With this set, a model switch treats the found node as the turret and looks for its barrel
	/// beneath it.
	/// </summary>
	[Header("炮塔炮管分离")]
	public bool Separate = false;

	/// <summary>
	/// SetBarrelModel returns at once unless this is set.
	/// </summary>
	public bool IsMultiModel = false;

	/// <summary>
	/// Filled only by SetBarrelModel; null or empty makes GetUsableFirePoint fall back to
	/// muzzleTrans.
	/// </summary>
	[NonSerialized]
	public Transform[] FirePointTransforms = null;

    /// <summary>
    /// When set, AimAt returns 0 and AimAtTargetPos skips rotating but still reports aim.
    /// </summary>
    public bool FreezeRotate = false;

    [SerializeField]
    public enum FireWay
    {
        RandomOnce,
        Sequential,
    }
    
    //如果子物体有多个炮口，子弹发射顺序
    public FireWay MuzzleFireWay = FireWay.RandomOnce;
	
	/// <summary>
	/// Degrees per second: with a smoothDeltaTime of 0.02 each call turns at most 1.8 degrees.
	/// </summary>
	private float rotateSpeed = 90f;
	
	private float smoothTime = 0.3f;
	
	// 三个方向的旋转限制
	public Vector2[] eulerX;
	
	public Vector2[] eulerY;
	
	public Vector2[] eulerZ;
	
	private Transform trans;
	
	private Transform parentTrans;
	
	/// <summary>
	/// Helper transform under the same parent, placed where this object or the current barrel sits;
	/// AimAtTargetPos compares the target against its position.
	/// </summary>
	private Transform tempTrans;


    /// <summary>
    /// Compared with &lt;=, so an angle equal to the threshold counts as aimed.
    /// </summary>
    [Min(0.01f)]
    public float aimThresholdAngle;//炮管瞄准门限角度，如小于此角度（或小于等于此角度）则判断为瞄准了

    public bool needCheckAngle = false;   //是否为判断瞄准的炮管

	/// <summary>
	/// The helper is parented to this object's parent and copies its pose, so it stays put as the
	/// barrel turns.
	/// </summary>
	private void Awake()
	{
		trans = transform;
		parentTrans = trans.parent;

		GameObject emptyGameObject = new GameObject("tempObj");
		tempTrans = emptyGameObject.transform;
		tempTrans.parent = parentTrans;
		tempTrans.position = trans.position;
		tempTrans.rotation = trans.rotation;
    }

	/// <summary>
	/// A single child is returned whatever its name; otherwise the first child not starting with
	/// "effectPoint". With no children, or only effect points, the turret itself is returned.
	/// </summary>
	private Transform FindBarrel(Transform turret)
	{
        if (turret.childCount == 1)
        {
            return turret.GetChild(0);
        }

		foreach (Transform child in turret)
		{
			if (!child.name.StartsWith("effectPoint"))
			{
				return child;
			}
		}

		return turret;
	}

    /// <summary>
    /// modelNum 2 looks up the direct child "turret2"; when it is missing, nothing changes.
    /// </summary>
    public void SetBarrelModel(int modelNum)
    {
        if (!IsMultiModel) return;

        Transform tempSeach = transform.Find(string.Format("turret{0}", modelNum));
        if (tempSeach == null) return;

        if (Separate)
        {
            turretTrans = tempSeach;
            barrelTrans = FindBarrel(tempSeach);
        }
        else
        {
            // Clearing the turret sends ApplyRotation down its barrel-only path.
            turretTrans = null;
            barrelTrans = tempSeach;
        }


        // A barrel with no children keeps the previous muzzleTrans and FirePointTransforms.
        int child = barrelTrans.childCount;

        //  初始化缓存炮口节点
        if (child > 0)
        {
            // The first child is the default muzzle even if it is not named that; it is replaced
            // by the first child whose name starts with "muzzle" when there is one.
            muzzleTrans = barrelTrans.GetChild(0);
            var transformList = new System.Collections.Generic.List<Transform>();
            int cnt = 0;
            for (int i = 0; i < child; i++)
            {
                Transform tempTrans = barrelTrans.GetChild(i);
                if (tempTrans.name.StartsWith("muzzle"))
                {
                    transformList.Add(tempTrans);
                    ++cnt;
                }
            }

            if (cnt > 0)
            {
                FirePointTransforms = transformList.ToArray();
                muzzleTrans = FirePointTransforms[0];
            }
            else
            {
                FirePointTransforms = null;
            }
        }

        // Moves the helper to the new barrel so later aim checks use its position.
        tempTrans.position = barrelTrans.position;
        tempTrans.rotation = barrelTrans.rotation;
    }

    /// <summary>
    /// 是否在视角内
    /// </summary>
    /// <param name="targetPos"></param>
    public bool IsInView(Vector3 targetPos)
	{
		// Every position counts as in view, so AimAtTargetPos gates only on the barrel being
		// active.
		return true;
	}

    public bool AimAtTargetPos(Vector3 targetPos)
    {
        bool isAimed = false;

        // An inactive barrel is never reported as aimed.
        if (IsInView(targetPos) && barrelTrans.gameObject.activeInHierarchy)//需要添加需要瞄准判断游戏对象处于活动状态
        {
            if (!FreezeRotate)
            {
                // Skips rotation when the target sits exactly on the helper, which would give
                // LookRotation a zero direction.
                if (targetPos - tempTrans.position != Vector3.zero)
                {
                    ApplyRotation(targetPos, rotateSpeed, out _);
                }
            }

            // Without needCheckAngle any active barrel reports aimed, even mid-turn.
            isAimed = needCheckAngle ? IsAimedInAngleRange(targetPos) : true;
        }
        else
        {
            isAimed = false;
        }

        return isAimed;
    }


    /// <summary>
    /// 炮管当前朝向指向目标位置是否在给定的角度以内
    /// </summary>
    /// <param name="targetPos">目标位置</param>
    /// <returns>true  瞄准了（达到门限内角度），false  没瞄准（超过门限）</returns>
    private bool IsAimedInAngleRange(Vector3 targetPos)
    {
        //获取当前主炮方向矢量
        Vector3 currentPitchDirVec = barrelTrans.forward;

        //计算炮管朝向与指向目标方向之间的夹角
        Vector3 currentToTargetVec = (targetPos - barrelTrans.position);
        // Vector3.Angle gives 0 to 180 degrees between the barrel's forward and the direction to
        // the target.
        return Vector3.Angle(currentPitchDirVec, currentToTargetVec) <= aimThresholdAngle;
    }

    /// <summary>
    /// 炮塔调整角度，调整到指向目标位置，并返回调整时转动的角度
    /// </summary>
    public float AimAt(Vector3 targetPos, bool completeNow = false)
    {
        // Returns 0 when frozen, and 180 when the target is exactly on this transform.
        if (FreezeRotate) return 0;

        if (targetPos - transform.position == Vector3.zero) return 180;

        float deltaAngle = 0f;
        // completeNow uses Int32.MaxValue as the speed, so RotateTowards reaches the target
        // rotation in one call.
        ApplyRotation(targetPos, completeNow ? Int32.MaxValue : rotateSpeed, out deltaAngle);

        return deltaAngle;
    }

    /// <summary>
    /// ApplyRotation
    /// 按给定速度转向目标位置
    /// </summary>
    /// <param name="targetPos">转动结束时朝向的位置</param>
    /// <param name="speed">转动速度</param>
    private void ApplyRotation(Vector3 targetPos, float speed, out float deltaAngle)
    {
        deltaAngle = 0;

        // The Unity object test also treats a destroyed turret as missing.
        if (Separate && turretTrans)
        {
            Vector3 tempDir;
            tempDir = targetPos - turretTrans.position;

            Quaternion tempRot = Quaternion.LookRotation(tempDir.normalized, Vector3.up);

            Quaternion newRot = Quaternion.RotateTowards(turretTrans.rotation, tempRot, speed * Time.smoothDeltaTime);

            var newEuler = newRot.eulerAngles;
            // Zeroing pitch and roll leaves the turret turning about the vertical axis only.
            newEuler.x = 0;
            newEuler.z = 0;
            turretTrans.eulerAngles = newEuler;

            // The barrel direction is taken from the barrel's own position after the turret has
            // moved.
            tempDir = targetPos - barrelTrans.position;
            tempRot = Quaternion.LookRotation(tempDir.normalized, Vector3.up);

            newRot = Quaternion.RotateTowards(barrelTrans.rotation, tempRot, speed * Time.smoothDeltaTime);
            barrelTrans.rotation = newRot;
            
            // This is the angle still left after the step, not the amount turned: 30 degrees off
            // with a 1.8-degree step gives 28.2.
            deltaAngle = Quaternion.Angle(newRot, tempRot);
            
            
        }
        else
        {
            Vector3 tempDir;
            tempDir = targetPos - barrelTrans.position;

            Quaternion tempRot = Quaternion.LookRotation(tempDir.normalized, Vector3.up);

            Quaternion newRot = Quaternion.RotateTowards(barrelTrans.rotation, tempRot, speed * Time.smoothDeltaTime);

            barrelTrans.rotation = newRot;
            
            deltaAngle = Quaternion.Angle(newRot, tempRot);
        }
    }

    /// <summary>
    /// Shared by both fire ways; a random pick sets it, so a later sequential call continues from
    /// there.
    /// </summary>
    private int _selectedFirePointIndex = 0;

    public Transform GetUsableFirePoint()
    {
        if (FirePointTransforms != null && FirePointTransforms.Length > 0)
        {
            if (MuzzleFireWay == FireWay.RandomOnce)
            {
                _selectedFirePointIndex = Random.Range(0, FirePointTransforms.Length);
                return FirePointTransforms[_selectedFirePointIndex];
            }
            else
            {
                // Post-increment with modulo, so three muzzles give 0, 1, 2, 0 and so on.
                var idx = _selectedFirePointIndex++ % FirePointTransforms.Length;
                return FirePointTransforms[idx];
            }
        }
        else
        {
            // With no muzzle list, the single muzzle is used, or whatever the inspector assigned.
            return muzzleTrans;
        }
    }
}
