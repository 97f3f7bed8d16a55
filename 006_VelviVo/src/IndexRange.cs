/// <summary>
/// Inclusive index range: From 5, To 7 holds 5, 6, 7.
/// </summary>
public struct IndexRange
{
    public int From;
    public int To;

    public bool Contain(int index)
    {
        return index >= From && index <= To;
    }
}
