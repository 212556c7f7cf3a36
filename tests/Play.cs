using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the example program, the game's start, on typed commands and returns what it printed.</summary>
public static class Play
{
    static Game game;

    /// <summary>Starts the program anew and runs the commands.</summary>
    public static string Run(string commands) => More(commands, game = new Game());

    /// <summary>Runs more commands in the running program.</summary>
    public static string More(string commands) => More(commands, game);

    static string More(string commands, Game current) => Printed(() => current.Play(new StringReader(commands)));

    /// <summary>What the action printed.</summary>
    public static string Printed(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>The text of the last "show" for the given line start, e.g. "HP: ".</summary>
    public static string Last(string output, string start)
    {
        int at = output.LastIndexOf("\n" + start, StringComparison.Ordinal);
        return at < 0 ? null : output.Substring(at + 1).Split('\n')[0];
    }
}

public static class Scene
{
    /// <summary>The first component of a type in the scenes' objects, active or not (prefabs left out).</summary>
    public static T Find<T>() where T : class =>
        UnityEngine.Engine.Objects.Where(o => Root(o.transform).name != "Prefabs").Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

    /// <summary>The objects active in the scenes.</summary>
    public static System.Collections.Generic.IEnumerable<UnityEngine.GameObject> Live =>
        UnityEngine.Engine.Objects.Where(o => o.activeInHierarchy);

    static UnityEngine.Transform Root(UnityEngine.Transform t) => t.parent == null ? t : Root(t.parent);
}
