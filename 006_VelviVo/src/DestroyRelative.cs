/*
 * When this object is destroyed, each non-null object in relativeObjs is deactivated with
 * SetActive(false), not destroyed.
 */
using UnityEngine;

/// <summary>
/// 设在主动破坏的物体上面, 使得与之约定好的relativeObj一同隐藏
/// </summary>
public class DestroyRelative : MonoBehaviour
{
    public GameObject[] relativeObjs;

    private void OnDestroy()
    {
        if (relativeObjs != null)
        {
            for (int i = 0; i < relativeObjs.Length; ++i)
            {
                if (relativeObjs[i] != null)
                {
                    relativeObjs[i].SetActive(false);
                }
            }
        }
    }
}
