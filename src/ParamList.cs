using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Named parameters of an event. A missing key reads as null, and Add returns the list so calls
/// can be chained or written as a collection initialiser.
/// </summary>
public class ParamList : IEnumerable
{
    private Dictionary<string, object> values = new Dictionary<string, object>();

    public object this[string key] => values.TryGetValue(key, out object value) ? value : null;

    public ParamList Add(string key, object value)
    {
        values[key] = value;
        return this;
    }

    public bool ContainsKey(string key)
    {
        return values.ContainsKey(key);
    }

    public IEnumerator GetEnumerator()
    {
        return values.GetEnumerator();
    }
}
