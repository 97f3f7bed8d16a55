/*
 * Contract for config classes that name their file and load from a ScriptableObject.
 */
using UnityEngine;
namespace Dravinix
{
    /// <summary>
    ///     ScriptableObject 配置文件
    /// </summary>
    public interface IScriptableCfgData
    {
        string ConfigFileName { get; }

        void LoadConfig(ScriptableObject scriptableObject);
    }
}
