/*
 * Assigns each string id a unique nonzero one-byte code. Two mirrored dictionaries hold the pairs,
 * so a repeat call for the same id returns the code it already has.
 */
namespace Dravinix.Photon
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class ByteHashCodeMgr
	{
		private Dictionary<string, byte> _userIdHashCode = new Dictionary<string, byte>();
		private Dictionary<byte, string> _hashCodeUserId = new Dictionary<byte, string>();

		public byte GetHashCode(string userId) {
			if (_userIdHashCode.ContainsKey(userId))
			{
				return _userIdHashCode[userId];
			}
			// Codes 1 through 255 give 255 slots, so once every one is taken the probe loop below
			// could find no free code.
			if (_hashCodeUserId.Count >= 255) {
				throw new InvalidOperationException("All 255 one-byte codes are in use.");
			}
			// The loop starts at a random 1..99 and steps forward by 1..9. Byte addition wraps
			// past 255, and the zero check skips the wrapped 0: for example, 250 + 6 gives 0, so
			// the loop steps again.
			byte hashCode = (byte)UnityEngine.Random.Range (1, 100);
			while (hashCode == 0 || _hashCodeUserId.ContainsKey (hashCode)) {
				hashCode += (byte)UnityEngine.Random.Range (1, 10);
			}
			_hashCodeUserId.Add(hashCode, userId);
			_userIdHashCode.Add(userId, hashCode);
			return hashCode;
		}

		public byte GetHashCode() {
			// The "N" format gives 32 hex digits with no hyphens, so each call registers a new
			// code under a freshly made id.
			string userId = System.Guid.NewGuid().ToString("N");
			return GetHashCode (userId);
		}

	}
}
