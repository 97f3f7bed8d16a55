using UnityEngine;

/// <summary>
/// 导弹镜像，只做导弹显示，不做任何逻辑
/// </summary>
[System.Serializable]
public class MirrorTrace
{
}
