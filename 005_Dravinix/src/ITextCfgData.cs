/*
 * Contract for config objects that are loaded from a named text file's content.
 */
namespace Dravinix
{
	public interface ITextCfgData
	{
		string ConfigFileName { get; }
		void LoadConfig(string cfgDataContent);
		bool IsRelativeToFile(string fileName);
	}
}
