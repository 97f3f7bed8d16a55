/*
 * Each Shoot call hides the next drone in round-robin order, 0, 1, 2, 0 with three drones, and
 * shows that drone again after ten seconds.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Dravinix
{
	public class AirbaseDronesHiveModel : MonoBehaviour
	{
		[Header("无人机")]
		public Transform[] drones;
		private int _index;

		public async void Shoot()
		{
			var trans = drones[_index];
			_index++;
			_index %= drones.Length;
			trans.gameObject.SetActive(false);
			await UniTask.WaitForSeconds(10);
			// Unity's null check skips a drone that was destroyed during the wait.
			if (trans != null)
			{
				trans.gameObject.SetActive(true);
			}
		}
	}
}
