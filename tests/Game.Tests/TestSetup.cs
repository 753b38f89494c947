using System;
using System.IO;
using Xunit;

// The game keeps its state in statics and singletons, as on the device: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestData
{
    /// <summary>A fresh folder for a test's run (the device's persistent data).</summary>
    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }
}
