// Namespace named by "using Common;" in one page; nothing in it is used.
namespace Common
{
}
