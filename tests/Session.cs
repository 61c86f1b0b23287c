using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The singletons and the stand-ins' statics are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game's scene afresh, as `dotnet run --project player` does, and runs its commands.
static class Session
{
    public static void Start(bool steam = true)
    {
        Environment.SetEnvironmentVariable("STEAM_NAME", steam ? "Alice" : null);
        Environment.SetEnvironmentVariable("STEAM_ID", steam ? "76561198000000001" : null);
        Program.Build();
        Run("frames 1");
    }

    // Runs the commands and returns what they printed.
    public static string Run(params string[] commands) => Capture(() => { foreach (string command in commands) Program.Run(command); });

    public static string Capture(Action action)
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    public static string Host() => Run("zone Host", "frames 1");

    // Bob joins the host as client 1.
    public static string Bob() => Run("connect 1", "rpc NetworkManager AddMeToDictionaryServerRPC 76561198000000002 Bob 1");

    // The first value of a public field in what `show NAME` prints.
    public static string Field(string name, string field) =>
        Regex.Match(Run("show " + name), "(?<=[ ,]" + field + "=)[^,\n]*").Value;
}
