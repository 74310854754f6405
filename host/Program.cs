// The start: stands in for the Unity player. Registers the scenes and prefabs that the missing scene and prefab
// files would hold, loads the first scene, runs the frame loop and reads typed input commands from standard input.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public const string FirstScene = "AssetBundleLoadScene";

        /// <summary>
        /// Options: --scene NAME (opens that scene first), --data DIR (the persistent data folder),
        /// --host NAME=URL (points a fixed host of the code at this machine).
        /// </summary>
        public static int Main(string[] args)
        {
            string scene = FirstScene;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--scene": scene = args[i + 1]; break;
                    case "--data": StandIn.DataPath = args[i + 1]; break;
                    case "--host":
                        var pair = args[i + 1].Split('=', 2);
                        StandIn.Hosts[pair[0]] = pair[1];
                        break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }

            Start(scene);
            new Commands(Console.Out).Run(Console.In);
            return 0;
        }

        /// <summary>Registers everything and loads the first scene, as the player does on launch.</summary>
        public static void Start(string scene = FirstScene)
        {
            Scenes.RegisterAll();
            StandIn.LoadScene(scene);
            StandIn.Run(Commands.SettleTime, Commands.FrameTime);
        }
    }
}
