/*
 * Lists the devices that have logged into the account, newest login first, reusing pooled items.
 */
using System.Collections.Generic;
using System.Linq;
using Serilog;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
	public class LanviRoPopupLoginDevice : LanviRoBasePopup
	{
		public Transform ItemParent;
		public LoginDeviceItem ItemPrefab;

		private readonly List<LoginDeviceItem> _loginDeviceItems = new List<LoginDeviceItem>();

		private void Awake()
		{
			foreach (var item in _loginDeviceItems)
			{
				item.gameObject.SetActive(false);
			}
			RefreshLoginDeviceItems();
		}

		private void RefreshLoginDeviceItems()
		{
			// Drops pooled items flagged IsDelete so that the pool indices below line up with the
			// remaining entries only.
			_loginDeviceItems.RemoveAll(item =>item.IsDelete);
			var data = OneSDKAccountMgr.LoginDeviceInfos.OrderByDescending(l => l.LoginTime).ToList();
			for (int i = 0; i < data.Count; i++)
			{
				// Creates a new item only when the pool runs out; existing items are updated in
				// place.
				if (_loginDeviceItems.Count == i)
				{
					var item = Instantiate(ItemPrefab, ItemParent);
					_loginDeviceItems.Add(item);
				}
				_loginDeviceItems[i].UpdateItem(data[i]);
			}
			
		}
	}
}
