using System;
using System.Collections.Generic;

/// <summary>
/// Design-time quest data: its tasks are done in order.
/// </summary>
[Serializable]
public class Quest
{
    public string ID;
    public string name;
    public string description;
    public List<Task> tasks = new List<Task>();
}
