using System;
using System.IO;
using System.Reflection;
using BoxIsland.Manager;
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
            RestartManagers();
            StandIn.DataPath = data ?? Directory.CreateTempSubdirectory("game-tests").FullName;
            Output.GetStringBuilder().Clear();
            Program.Start(scene);
        }

        /// <summary>The managers live for the process: each gets the fields of a new instance, as a new start of the game would.</summary>
        private static void RestartManagers()
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var field in typeof(Managers).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                var manager = field.GetValue(null);
                var fresh = Activator.CreateInstance(manager.GetType(), true);
                for (var type = manager.GetType(); type != null; type = type.BaseType)
                    foreach (var f in type.GetFields(all)) f.SetValue(manager, f.GetValue(fresh));
            }
            typeof(UndoManager).GetField("_inputListener", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // Process-wide flags that a world left in mid-load or mid-flush keeps set.
            typeof(SceneController).GetField("IsFlushingEvents", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            typeof(DownloadController).GetField("_environmentLoadingInProgress", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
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
