// The game's own tabs of the returning-player task page (ReturnActivity_Task's top buttons 0-2, ReturnProfile's btnIdx).
namespace VelviVo
{
    public enum TaskType
    {
        Daily,
        Sum,
        BreakThrough,
    }
}
