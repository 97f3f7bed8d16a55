// Build identity shown in the version line of the loading pages.
public static class About
{
    /// <summary>The source revision this build was made from.</summary>
    public const string CommitId = "local";
}
