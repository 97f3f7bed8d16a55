/*
 * Maps client id strings to nonzero byte hash codes, with one dictionary for each lookup
 * direction. GetHashCode returns a known code or draws a random free one and records both
 * directions. The parameterless overload uses a fresh GUID string, so each call gets a new code.
 * Update writes the pair given from outside and records the local player's code. Reset clears both
 * maps and gives the local client a new code. ResetButNotResetPlayerHashCode keeps only the local
 * player's pair.
 */
using System;
using System.Collections.Generic;
using Dravinix.Realtime;

public static class HashCodeMgr
{
	private static Dictionary<string, byte> _clientIdHashCode = new Dictionary<string, byte>();
	private static Dictionary<byte, string> _hashCodeUserId = new Dictionary<byte, string>();
	public static byte PlayerHashCode;

	/// <summary>
	/// 生成hashCode
	/// </summary>
	public static byte GetHashCode(string userId)
	{
		if (_clientIdHashCode.ContainsKey(userId))
		{
			return _clientIdHashCode[userId];
		}

		// Code 0 is never issued, so a 0 key does not count toward the limit; at 255 used codes,
		// every value from 1 to 255 is taken.
		int usedCodes = _hashCodeUserId.Count - (_hashCodeUserId.ContainsKey(0) ? 1 : 0);
		if (usedCodes >= 255)
		{
			throw new InvalidOperationException("No free hash code is left.");
		}

		// Random.Range with ints excludes the upper bound, so the first draw is 1 to 254; the
		// probing below can still land on 255.
		byte hashCode = (byte) UnityEngine.Random.Range(1, 255);
		// 先确保生成的不重复
		while (hashCode == 0 || _hashCodeUserId.ContainsKey(hashCode))
		{
			// The byte addition wraps past 255: for example 250 + 10 becomes 4, and a wrap onto 0
			// is caught by the loop test.
			hashCode += (byte)UnityEngine.Random.Range(1, 100);
		}

		_hashCodeUserId.Add(hashCode, userId);
		_clientIdHashCode.Add(userId, hashCode);
		return hashCode;
	}

	/// <summary>
	/// ai专用
	/// </summary>
	/// <returns></returns>
	public static byte GetHashCode()
	{
		return GetHashCode(Guid.NewGuid().ToString("N"));
	}

	public static bool IsPlayer(byte hashCode)
	{
		return PlayerHashCode == hashCode;
	}

	/// <summary>
	/// 更新hashCode和clientId的映射
	/// </summary>
	/// <param name="hashCode"></param>
	/// <param name="clientId"></param>
	public static void Update(byte hashCode, string clientId)
	{
		// Only the local client's id updates PlayerHashCode; other ids just refresh the two maps.
		if (clientId == RealtimeMgr.Inst.ClientId)
		{
			PlayerHashCode = hashCode;
		}

		_clientIdHashCode[clientId] = hashCode;
		_hashCodeUserId[hashCode] = clientId;
	}

	public static void Reset()
	{
		_clientIdHashCode.Clear();
		_hashCodeUserId.Clear();
		// The local client gets a fresh code right after the clear, so the maps hold one entry
		// after Reset.
		PlayerHashCode = GetHashCode(RealtimeMgr.Inst.ClientId);
	}

	public static void ResetButNotResetPlayerHashCode()
	{
		// Throws KeyNotFoundException unless PlayerHashCode is already in the map, so a code must
		// have been assigned before this call.
		var mClientId = _hashCodeUserId[PlayerHashCode];
		_clientIdHashCode.Clear();
		_hashCodeUserId.Clear();
		_hashCodeUserId.Add(PlayerHashCode, mClientId);
		_clientIdHashCode.Add(mClientId, PlayerHashCode);
	}
}
