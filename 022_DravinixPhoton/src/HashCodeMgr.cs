/*
 * Maps string ids to unique nonzero int codes in both directions. Each code is seeded from the
 * string's own hash, and a repeat call returns the stored code.
 */
namespace Dravinix.Photon
{
	using System;
	using System.Collections.Generic;

	public class HashCodeMgr
	{
		private Dictionary<string, int> _userIdHashCode = new Dictionary<string, int>();
		private Dictionary<int, string> _hashCodeUserId = new Dictionary<int, string>();

		public int GetHashCode(string userId) {
			if (_userIdHashCode.ContainsKey(userId))
			{
				return _userIdHashCode[userId];
			}
			int hashCode = userId.GetHashCode();
			// If the code is zero or already taken, the loop nudges it forward by a random 1..9999
			// until it reaches a free nonzero value.
			while (hashCode == 0 || _hashCodeUserId.ContainsKey (hashCode)) {
				hashCode += UnityEngine.Random.Range (1, 10000);
			}
			_hashCodeUserId.Add(hashCode, userId);
			_userIdHashCode.Add(userId, hashCode);
			return hashCode;
		}

		public int GetHashCode() {
			string userId = System.Guid.NewGuid().ToString("N");
			return GetHashCode (userId);
		}

	}
}
