using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example level as a person at the keyboard would.</summary>
static class Play
{
    /// <summary>Runs the commands in the open level; the state after them.</summary>
    public static Dictionary<string, string> Do(params string[] commands)
    {
        foreach (var command in commands) Assert.True(Level.Run(command), command);
        return Level.Values();
    }

    public static float Number(string value) => float.Parse(value, CultureInfo.InvariantCulture);

    /// <summary>What the engine logged while the action ran.</summary>
    public static string Log(Action action)
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }
}
