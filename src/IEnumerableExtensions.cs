/*
 * Returns the first item, without checking that the sequence holds one.
 */
using System.Collections.Generic;

public static class IEnumerableExtensions
{
    public static T First<T>(this IEnumerable<T> items)
    {
        using (IEnumerator<T> it = items.GetEnumerator())
        {
            it.MoveNext();
            return it.Current;
        }
    }
}
