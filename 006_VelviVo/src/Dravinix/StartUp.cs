/*
 * When the runtime loads, hooks UniTask's unobserved task exceptions so each one is logged through
 * Debug.LogException.
 */
using System;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;

namespace Dravinix
{
	public static class StartUp
	{
		[RuntimeInitializeOnLoadMethod]
		public static void Start()
		{
			UniTaskScheduler.UnobservedTaskException += UniTaskSchedulerOnUnobservedTaskException;
		}

		private static void UniTaskSchedulerOnUnobservedTaskException(Exception exception)
		{
			Debug.LogException(exception);
		}
	}
}
