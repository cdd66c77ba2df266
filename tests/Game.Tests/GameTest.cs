using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, with its own PlayerPrefs file, and drives it with the
/// player's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string m_PrefsPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".prefs");

    protected void StartGame(float seconds = 2f)
    {
        Player.Start(m_PrefsPath);
        // A new process would read the texts afresh; here the table of an earlier test is still held.
        TextsFile.GetInstance().Init(true);
        Engine.Run(seconds);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Player.Execute(command);
        }
    }

    protected static bool Printed(string start)
    {
        return Engine.Printed.Exists(line => line.StartsWith(start));
    }

    // The engine, like the real one, logs a script's exception and goes on: a test fails on it.
    public void Dispose()
    {
        File.Delete(m_PrefsPath);
        Xunit.Assert.DoesNotContain(Engine.Printed, line => line.StartsWith("exception:"));
    }
}
