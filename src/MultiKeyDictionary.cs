/*
 * Holds a two-level dictionary whose outer key maps to an inner dictionary. The hiding indexer
 * only reads, and reading a missing outer key adds an empty inner dictionary. ContainsKey with
 * both keys checks without adding anything.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3>
: Dictionary<T1, Dictionary<T2, T3>>
{
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            // A read alone creates the entry, so lookups grow the outer dictionary.
            if (!ContainsKey(key))
                Add(key, new Dictionary<T2, T3>());
            Dictionary<T2, T3> subVal;
            TryGetValue(key, out subVal);
            return subVal;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> subVal;
        TryGetValue(key1, out subVal);
        // A missing outer key returns false here rather than creating an inner dictionary.
        if (subVal == null) { return false; }
        return subVal.ContainsKey(key2);
    }
}
