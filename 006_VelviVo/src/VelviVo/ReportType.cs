// The game's own report reasons, as PopPage_Report lists them: the chat-only reasons run from Chat to Friend, Other is last and needs a text.
namespace VelviVo
{
    public enum ReportType
    {
        Chat,
        Friend,
        Other,
    }
}
