/*
 * Visual-only bullets with no collider or damage. Spawn stops at the configured FakeBulletCnt of
 * active bullets, then takes one from FakeBulletPool aimed at the target. Init records the start
 * point, the configured speed and the squared distance to the target. Update moves the bullet
 * forward and returns it to the pool once it has travelled that far.
 */
using UnityEngine;

public class FakeBullet : MonoBehaviour
{
    private float _speed;
    private UnityEngine.Vector3 _initPos;
    private float _sqrDis;

    public static void Spawn(string weaponName, UnityEngine.Vector3 initPos, UnityEngine.Vector3 targetPos)
    {
        if (FakeBulletPool.ActiveCount >= Dravinix.CfgDataCollection.GetAppCfgData().FakeBulletCnt)
        {
            return;
        }

        UnityEngine.Quaternion rotation = UnityEngine.Quaternion.LookRotation(targetPos - initPos);
        FakeBullet bullet = FakeBulletPool.CreatePooled(initPos, rotation);
        bullet.Init(weaponName, initPos, targetPos);
    }
    
    void Update()
    {
        transform.Translate(UnityEngine.Vector3.forward * _speed * Time.deltaTime);
        
        // Squared lengths avoid a square root. Example: a target 30 units away gives 900, so the
        // bullet is recycled after 30 units.
        if (UnityEngine.Vector3.SqrMagnitude(transform.position - _initPos) >= _sqrDis)
        {
            Destroy();
        }
    }

    private void Init(string weaponName, UnityEngine.Vector3 initPos, UnityEngine.Vector3 targetPos)
    {
        _initPos = initPos;
        _speed = Dravinix.CfgDataCollection.GetAppCfgData().FakeBulletSpeed;
        _sqrDis = UnityEngine.Vector3.SqrMagnitude(targetPos - initPos);
        enabled = true;
    }

    private void Destroy()
    {
        enabled = false;
        FakeBulletPool.DestroyPooled(this);
    }
}
