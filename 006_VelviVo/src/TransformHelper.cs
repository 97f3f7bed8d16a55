/*
 * Static transform helpers. FindChild searches for a child by name, depth first. LookAtTarget
 * turns a transform toward a direction step by step. GetHierarchy builds a root-to-node path by
 * walking up the parents.
 */
using UnityEngine;

public static class TransformHelper
{
	//返回指定名称的子节点
	//parentTF 父节点
	//childName 子节点名称
	public static Transform FindChild(Transform parentTF, string childName)
	{
		// Direct children, or a slash path, are checked first. Only on a miss does it recurse into
		// each child in index order, finishing child 0's whole subtree before child 1.
		Transform trans = parentTF.Find(childName);
		if (trans != null)
			return trans;
		else
		{
			for (int i=0; i < parentTF.childCount; ++i)
			{
				trans = FindChild(parentTF.GetChild(i), childName);
				if (trans!=null)
					return trans;
			}

		}
		return null;
	}

	/// <summary>
	/// 子节点指向目标（坦克炮塔用）
	/// </summary>
	/// <param name="transform">要转的节点（坦克炮塔）</param>
	/// <param name="targetDir">目标方向</param>
	/// <param name="rotationSpeed">转向速度（0~1）</param>
	public static void LookAtTarget(Transform transform, Vector3 targetDir, float rotationSpeed)
	{
		// A zero direction is skipped because LookRotation has no facing to build from it.
		if (transform != null && targetDir != Vector3.zero)
		{
			Quaternion targetRotation = Quaternion.LookRotation(targetDir);
			// Each call covers the rotationSpeed fraction of the remaining turn: 0.5 halves the
			// gap per call and nears the target without reaching it exactly, while 1 snaps to it.
			transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, rotationSpeed);
		}
	}

	/// <summary>
	/// 获取節點層次路徑
	/// </summary>
	/// <param name="trans"></param>
	/// <returns></returns>
	public static string GetHierarchy(Transform trans)
	{
		if (trans == null)
		{
			// A null transform yields an empty string instead of throwing.
			return "";
		}
		string path = trans.gameObject.name;
		while (trans.parent != null)
		{
			trans = trans.parent;
			// Prepends each ancestor's name: Child under Mid under Root becomes "Root/Mid/Child".
			path = trans.gameObject.name + "/" + path;
		}
		return path;
	}
}
