/*
 * Treats AIMoveStateType values as equal when == holds and hashes each one by its integer cast.
 */
using System.Collections.Generic;

public struct AIMoveStateTypeComparer : IEqualityComparer<AIMoveStateType>
{
    public bool Equals(AIMoveStateType x, AIMoveStateType y)
    {
        return x == y;
    }

    public int GetHashCode(AIMoveStateType x)
    {
        return (int)x;
    }
}
