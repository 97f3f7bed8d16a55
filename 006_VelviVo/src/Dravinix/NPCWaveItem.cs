/*
 * Holds a fixed level and amount pair, exposed through read-only properties and formatted together
 * by ToString.
 */
namespace Dravinix
{
	public class NPCWaveItem
	{
		private int level;
		private int amount;
		
		public NPCWaveItem (int level, int amount)
		{
			this.level = level;
			this.amount = amount;
		}

		public int Level {
			get {
				return this.level;
			}
		}

		public int Amount {
			get {
				return this.amount;
			}
		}
		
		public override string ToString ()
		{
			return string.Format ("[NPCWaveItem: level={0}, amount={1}]", level, amount);
		}
	}
}
