// Namespace named by "using ScriptableConfig;" in one file; nothing in it is used.
namespace ScriptableConfig
{
}
