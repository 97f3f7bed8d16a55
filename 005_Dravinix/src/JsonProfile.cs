/*
 * Base for profiles built from JSON text. LoadProfile calls the subclass Load only when the text
 * differs from the last loaded text, and SetDirty forgets that text so the next call reloads even
 * identical content.
 */
namespace Dravinix
{
    /// <summary>
    /// 所有Json Profile的基类
    /// </summary>
    public abstract class JsonProfile : IJsonProfile, IProfile
    {
        private string _jsonContent;

        protected abstract void Load(string jsonContent);

        public void LoadProfile(string jsonContent)
        {
            if (_jsonContent == null || _jsonContent != jsonContent)
            {
                _jsonContent = jsonContent;
                Load(jsonContent);
            }
        }

        public string GetJsonContent()
        {
            return _jsonContent;
        }

        public void SetDirty()
        {
            _jsonContent = null;
        }
    }
}
