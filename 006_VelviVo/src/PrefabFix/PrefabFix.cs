// Namespace named by "using PrefabFix;" in one file; nothing in it is used.
namespace PrefabFix
{
}
