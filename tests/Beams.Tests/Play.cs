using System.Diagnostics;
using Xunit;

namespace Beams.Tests;

// Plays the start program as a player would: a fresh data folder, the commands on its input, what it printed.
public static class Play
{
    public static string Run(string commands, string folder = null, string args = "")
    {
        folder ??= Directory.CreateTempSubdirectory("beams").FullName;
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Game.dll")}\" {args}")
        {
            WorkingDirectory = folder,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var game = Process.Start(start);
        var output = game.StandardOutput.ReadToEndAsync();
        game.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
        game.StandardInput.Close();
        Assert.True(game.WaitForExit(120000), "the game did not end");
        return output.Result;
    }

    // A new world of steps 2, 2, 2, the building tool chosen, the pointer on (0, 0, 0).
    public const string NewWorld = "click generateButton; wait 0.1";

    public static string Tool(string sprite) => $"click ToolsPanel; click {sprite}";

    public static string Click(float x, float y, float z) => FormattableString.Invariant($"aim {x} {y} {z}; press");

    public static string[] Lines(string output, string start) => output.Split('\n').Where(l => l.StartsWith(start)).Select(l => l.TrimEnd()).ToArray();
}
