using System;
using System.IO;
using Xunit;

// The engine stand-in keeps one static scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: its own saved-data folder, the ads available, and a host started with a
/// fixed seed on the scene the example builds.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath;
    protected Host host;

    protected GameTest()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("ADS_AVAILABLE", "1");
    }

    /// <summary>Starts (or restarts, as a new process would) the game on the same saved data.</summary>
    protected Host Start(int seed = 1)
    {
        host = Host.Start(seed);
        return host;
    }

    /// <summary>Runs commands one per line; fails on any command that reports an error or a missing button.</summary>
    protected void Run(string commands)
    {
        foreach (string line in commands.Split('\n'))
        {
            string output = host.Execute(line);
            Assert.False(output.StartsWith("error") || output.StartsWith("no button") || output.StartsWith("unknown"), line + ": " + output);
        }
    }

    public void Dispose()
    {
        // A script that threw during a frame is a fault even when the test's own checks held.
        Assert.Empty(UnityEngine.EngineLoop.Exceptions);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
