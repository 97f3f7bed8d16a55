// Namespace named by "using Aot;" in some pages; nothing in it is used.
namespace Aot
{
}
