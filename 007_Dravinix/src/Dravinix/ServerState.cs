/*
 * Two server states; Fluent is implicitly 0 and thus the default.
 */
namespace Dravinix
{
	public enum ServerState
	{
		Fluent,
		Maintain
	}
}
