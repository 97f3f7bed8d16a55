/// <summary>
/// Creates the shared CloudContainer on first read and returns that same instance afterwards.
/// </summary>
public static class Game
{
    private static CloudContainer _CloudContainer;

    public static CloudContainer CloudContainer
    {
        get
        {
            if (_CloudContainer == null)
            {
                _CloudContainer = new CloudContainer();
            }

            return _CloudContainer;
        }
    }
}
