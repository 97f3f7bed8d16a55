// Namespace named by "using Utilities;" in some bindings; nothing in it is used.
namespace Utilities
{
}
