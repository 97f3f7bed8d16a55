/*
 * Contract for objects restored from JSON text and saved back to it.
 */
namespace Dravinix
{
	public interface IJsonProfile
	{
		void LoadProfile(string json);
		string GetJsonContent();
	}
}
