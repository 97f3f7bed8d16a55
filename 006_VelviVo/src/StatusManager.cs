/*
 * Singleton holding two shared flags that other code sets and reads; construction and release do
 * nothing.
 */
using UnityEngine;
using Dravinix;

public class StatusManager : MonoSingleton<StatusManager>
{
    #region 主界面切换飞机是否需要播放

    public bool CanPlaySwitchWeaponTween = false;
    public bool DailyTaskDelayChangeState = false;

    #endregion
    protected override void Construct()
    {
    }
    protected override void Release()
    {
    }
}
