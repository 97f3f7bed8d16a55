/*
 * Each frame, copies the world position, the rotation or both from bindTrans onto this object, as
 * bindType selects. None, or a null bindTrans, leaves this object unchanged.
 */
using UnityEngine;

public class TransformBind : MonoBehaviour
{
	public enum BindType
	{
	    None,
		Position,
		Rotation,
		Both
	}
	public Transform bindTrans;  //要绑定的节点
	public BindType bindType;    //绑在哪里
	Transform myTrans;
	void Awake()
	{
		// Caches the transform once so Update does not fetch the property every frame.
		myTrans=transform;
	}
	void Update()
	{
		if (bindTrans != null)
		{
			switch (bindType)
			{
				case BindType.Position:
					myTrans.position = bindTrans.position;
					break;
				case BindType.Rotation:
					myTrans.rotation = bindTrans.rotation;
					break;
				case BindType.Both:
					myTrans.position = bindTrans.position;
					myTrans.rotation = bindTrans.rotation;
					break;
			}
		}
	}
}
