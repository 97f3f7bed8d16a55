/*
 * Base for config data read from text. LoadConfig calls the subclass Load only when the content
 * differs from what was last loaded, and IsRelativeToFile compares a file name exactly against
 * ConfigFileName.
 */
namespace Dravinix
{
    /// <summary>
    /// Cfg data的基类
    /// </summary>
    public abstract class TextCfgData : ITextCfgData
    {
        //这个配置数据对应的文件路径
        public abstract string ConfigFileName { get; }
        public string CfgDataContent { get; private set; }

        public void LoadConfig(string cfgDataContent)
        {
            // A null argument always passes this check, so Load runs with null even when null is
            // already stored.
            if (cfgDataContent == null || CfgDataContent != cfgDataContent)
            {
                CfgDataContent = cfgDataContent;
                Load(CfgDataContent);
            }
        }

        protected abstract void Load(string cfgDataContent);

        public virtual bool IsRelativeToFile(string fileName)
        {
            return ConfigFileName != null && ConfigFileName == fileName;
        }
    }
}
