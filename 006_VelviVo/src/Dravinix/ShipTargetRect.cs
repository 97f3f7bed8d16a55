/*
 * Keeps a HUD element over a target's on-screen position. It projects the target through the
 * current game camera and back out through the HUD camera, or parks the element far below view
 * when it is hidden or no game camera exists.
 */
using UnityEngine;

namespace Dravinix
{
	public class ShipTargetRect : MonoBehaviour 
	{
		private Transform trans;
		private Transform targetTransform;
		
		bool visiable = true;
		
		private Camera HUDCamera_camera;

		private static readonly Vector3 INVISIABLE_POS = new Vector3(0,-200000,0);

		private Vector3 screenPosition;
		
		private GameObject HUDPanel;
		/// <summary>
		/// Reparents under the object named HUDPanel at unit scale, so that object must exist when
		/// this component wakes.
		/// </summary>
		private void Awake()
		{
			HUDPanel = GameObject.Find("HUDPanel") ;
			transform.parent = HUDPanel.transform;
			transform.localScale = new Vector3(1, 1, 1);
		}
		// Use this for initialization
		void Start () 
		{
			GameObject HUDCamera = GameObject.Find ("HUDCamera");
			HUDCamera_camera = HUDCamera.GetComponent<Camera>();
			trans = transform;
		}

		// Update is called once per frame
		void LateUpdate () 
		{
			UpdateTargetRect();
		}
		
		/// <summary>
		/// Assigning a target also makes the rectangle visible again.
		/// </summary>
		public void InitTarget(Transform tgtTrans)
		{
			targetTransform = tgtTrans;
			visiable = true;
		}
		
		public void SetVisiable(bool visiable)
		{
			this.visiable = visiable;
		}

		private void UpdateTargetRect()
		{
			if(visiable)
			{
				if(trans && targetTransform)
				{
					if(MonoSingleton<CameraManager>.Inst.CurrentCamera)
					{				
						screenPosition = MonoSingleton<CameraManager>.Inst.CurrentCamera.WorldToScreenPoint(targetTransform.position);
						if(screenPosition.z > 0)
						{
							screenPosition.z = 10;
						}
						else
						{
							screenPosition.z = -10;
						}
								
						// Depth is set to 10 for points in front of the camera and -10 for points
						// behind it, so the HUD camera maps the point onto a fixed plane. The
						// panel's local offset is then added.
						trans.position = (HUDCamera_camera.ScreenToWorldPoint(screenPosition)) + HUDPanel.transform.localPosition;

					}
					else
					{
						trans.position = INVISIABLE_POS;
					}
				}
			}
			else
			{
				trans.position = INVISIABLE_POS;
			}
		}
	}

}
