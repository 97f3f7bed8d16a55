/*
 * Finds a GameObject by hierarchy path and sets its active state, logging an error when nothing
 * matches. With a null parent the search is scene-wide; otherwise it looks only under the given
 * parent.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity相关公用方法
/// </summary>
public static class UnityUtils
{
    /// <summary>
    /// 根据层次路径设置GameObject的启用/禁用
    /// </summary>
    /// <param name="hierarchyPath"></param>
    /// <param name="value">值</param>
    public static void SetGameOjectActive(string hierarchyPath, bool value, Transform parent)
    {
        GameObject child = null;
        if (parent == null)
        {
            // GameObject.Find returns only active objects, so an inactive object can be turned
            // back on only through a non-null parent.
            child = GameObject.Find(hierarchyPath);
        }
        else
        {
            // Transform.Find also finds inactive children and reads slashes as path separators
            // below parent.
            Transform destTran = parent.Find(hierarchyPath);
            if (destTran != null)
            {
                child = destTran.gameObject;
            }
        }
        if (child != null)
        {
            child.SetActive(value);
        }
        else
        {
            Debug.LogError("没有找到 => " + hierarchyPath);
        }
    }
}
