/*
 * Keeps the latest DamageData for each hash code and resends it over the message bridge while the
 * client is in a Photon room. Cache replaces any earlier entry for that hash code and schedules
 * the first resend one second ahead. Update checks about every half second. Each due entry moves
 * its next send time forward by the interval before it is sent. Entries stay until Remove is
 * called with their hash code.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using Dravinix;

public class DamageEventCache : MonoSingletonAC<DamageEventCache>
{
	private readonly Dictionary<byte, DamageData> _cachedParameters = new Dictionary<byte, DamageData>();
	private float _lastUpdateTime;
	private float _updateInterVal = 0.5f;

	public void Cache(DamageData damageData)
	{
		// Example: data cached at 10.0 s is first resent at or after 11.0 s, then roughly every
		// 0.5 s.
		damageData.NextSendTime = Time.realtimeSinceStartup + 1.0f;
		_cachedParameters[damageData.HashCode] = damageData;
	}

	public void Remove(byte hashCode)
	{
		_cachedParameters.Remove(hashCode);
	}

	// 不断发送已经发送过的数据
	private void Update()
	{
		float cachedTime = Time.realtimeSinceStartup;
		// Throttles the scan: the loop below runs at most once per _updateInterVal of real time.
		if (cachedTime - _lastUpdateTime > _updateInterVal)
		{
			_lastUpdateTime = cachedTime;

			if (PhotonNetwork.InRoom && _cachedParameters.Count > 0)
			{
				foreach (var pair in _cachedParameters)
				{
					if (cachedTime >= pair.Value.NextSendTime)
					{
						// Adding to the previous due time, not to the current time, keeps the
						// resend schedule anchored to the original stamp.
						pair.Value.NextSendTime += _updateInterVal;
						Game.CloudContainer.MsgBridge.ApplyDamage(pair.Value);
					}
				}
			}
		}
	}

	protected override void Construct()
	{
	}

	protected override void Release()
	{
	}
}
