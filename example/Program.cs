using System;
using UnityEngine;

// The start: Unity itself is the host, so this registers the scenes with the stand-in, loads the first one and
// runs the frame loop on the console's commands.
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        StandIn.Run("Loading", Console.In);
    }
}
