/*
 * Hands out increasing actor numbers from just above MinActorNr, so the first call returns 101 and
 * every number it issues passes IsVirtual.
 */
namespace Dravinix.Photon
{

	public class ByteUnitActorNrMgr
	{
		public const int NullActorNr = -1;
		public const int MinActorNr = 100;

		private int _lastUsedActorNr;
		public ByteUnitActorNrMgr() {
			_lastUsedActorNr = MinActorNr;
		}

		public int GetActorNr()
		{
			return ++_lastUsedActorNr;
		}

		public static bool IsVirtual(int actorNr)
		{
			return actorNr > MinActorNr;
		}

		/// <summary>
		/// After Reset the count restarts at 101, so numbers issued earlier can come out again.
		/// </summary>
		public void Reset()
		{
			_lastUsedActorNr = MinActorNr;
		}
	}
}
