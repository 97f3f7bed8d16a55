// Namespace named by "using Effect;" in some pages; nothing in it is used.
namespace Effect
{
}
