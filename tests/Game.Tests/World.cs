using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's managers are one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game as the host does, on a fresh world with its own data folder.</summary>
    public static class World
    {
        public static readonly StringWriter Output = new StringWriter();
        public static readonly Commands Commands = new Commands(Output);

        /// <summary>A fresh world and data folder; keepData starts again on the previous test's folder (a restart).</summary>
        public static void Start(string scene = Program.FirstScene, bool keepData = false)
        {
            var data = keepData ? StandIn.DataPath : null;
            StandIn.Reset();
            StandIn.DataPath = data ?? Directory.CreateTempSubdirectory("game-tests").FullName;
            Output.GetStringBuilder().Clear();
            Program.Start(scene);
        }

        /// <summary>Runs typed commands, one a line, and returns what they printed.</summary>
        public static string Do(params string[] lines)
        {
            Output.GetStringBuilder().Clear();
            foreach (var line in lines) Commands.Execute(line);
            return Output.ToString();
        }
    }
}
