using System.Diagnostics;
using System.Text.Json.Nodes;

namespace CannonShot.Tests;

/// <summary>
/// Starts the game as a user does, a new process of the player each time (the game's singletons
/// live as long as the process), types the commands and splits what it printed by command.
/// </summary>
public sealed class Game
{
    public readonly string Dir = Directory.CreateTempSubdirectory("cannonshot").FullName;

    /// <summary>[0] is what the start printed, [i] what command i printed.</summary>
    public string[] Play(params string[] commands) => PlaySeeded(1, commands);

    public string[] PlaySeeded(int seed, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "example.dll"), "--data", Dir, "--seed", seed.ToString()])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using var process = Process.Start(start)!;
        var error = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.DoesNotContain("[exception]", output + error.Result);
        return ("\n" + output).Split("\n> ");
    }

    /// <summary>A game whose saved progress is at that level, signed in today.</summary>
    public static Game At(int level, Action<JsonNode> change = null)
    {
        var game = new Game();
        game.Signed();
        game.Save(d =>
        {
            d["currentLv"] = level;
            change?.Invoke(d);
        });
        return game;
    }

    /// <summary>What the nth command that starts with this text printed.</summary>
    public static string After(string[] output, string command, int nth = 0)
    {
        return output.Where(o => o == command || o.StartsWith(command + "\n")).ElementAt(nth);
    }

    /// <summary>Lets n balls fall into bucket 0, one every 0.2 s.</summary>
    public static IEnumerable<string> Land(int n, int bucket = 0)
    {
        return Enumerable.Range(0, n).SelectMany(_ => new[] { "wait 0.2", "land " + bucket });
    }

    public JsonNode Data => JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, "gameData_1.json")))!;

    /// <summary>Saves progress as the game would have, before a start.</summary>
    public void Save(Action<JsonNode> change)
    {
        if (!File.Exists(Path.Combine(Dir, "gameData_1.json")))
        {
            Play();
        }
        JsonNode data = Data;
        change(data);
        File.WriteAllText(Path.Combine(Dir, "gameData_1.json"), data.ToJsonString());
    }

    /// <summary>Marks today as signed in, so the sign panel does not open by itself.</summary>
    public void Signed(int streak = 1, int daysAgo = 0)
    {
        File.WriteAllText(Path.Combine(Dir, "sign_YOUR_MODE_ID.txt"), streak + " " + DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd"));
    }
}
