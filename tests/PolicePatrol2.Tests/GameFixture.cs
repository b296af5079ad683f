using System;
using System.IO;
using PolicePatrol2.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PolicePatrol2.Tests
{
    /// <summary>Boots the game through the host's scene on a fresh save folder, and plays typed commands.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "pp2-test-" + Guid.NewGuid().ToString("N"));
        protected readonly StringWriter output = new StringWriter();
        readonly Commands commands;

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
            commands = new Commands(output);
            GameScene.Boot();
        }

        /// <summary>Quits and starts the game again on the same saved data.</summary>
        protected void Restart()
        {
            GameScene.Boot();
        }

        /// <summary>Runs typed commands, one a line, and returns what they printed.</summary>
        protected string Play(params string[] lines)
        {
            output.GetStringBuilder().Clear();
            foreach (var line in lines) commands.Run(line);
            return output.ToString();
        }

        public void Dispose()
        {
            try { Directory.Delete(dataPath, true); } catch (IOException) { }
        }
    }
}
