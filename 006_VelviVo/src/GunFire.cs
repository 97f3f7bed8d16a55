/*
 * Flickers a muzzle flash. Each unpaused frame sets a random scale from 1 to 3 and a random
 * whole-degree z rotation from 0 to 89, keeping the original x and y angles. At game over the
 * flash hides itself.
 */
using UnityEngine;
using Dravinix;

/// <summary>
/// 枪口焰
/// </summary>
public class GunFire : MonoBehaviour
{
    private Vector3 _euler;
    
    private void Awake()
    {
        _euler = transform.localEulerAngles;
    }

    private void Update()
    {
        if (BattleManager.IsGameOver)
        {
            gameObject.SetActive(false);
            return;
        }

        if (TimeEx.IsPaused)
        {
            return;
        }
        
        transform.localScale = 2f * Vector3.one * Random.Range(0.5f, 1.5f);
        _euler.z = Random.Range(0, 90);
        transform.localEulerAngles = _euler;
    }
}
