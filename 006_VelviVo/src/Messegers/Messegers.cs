// The namespace named by "using Messegers;" in some pages; nothing in it is used (their "Messegers.X" names resolve to VelviVo.Messegers).
namespace Messegers
{
}
