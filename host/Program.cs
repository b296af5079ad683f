using System;
using UnityEngine;

namespace PolicePatrol2.Host
{
    /// <summary>The start: boots the scene, then runs frames and reads typed commands, one a line.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Application.logToConsole = true;
            GameScene.Boot();
            var commands = new Commands(System.Console.Out);
            Application.quitHandler = () => commands.quit = true;
            System.Console.WriteLine("ready (commands: press, click, type, key, wait, screen, quit)");
            string line;
            while (!commands.quit && (line = System.Console.ReadLine()) != null)
            {
                commands.Run(line);
            }
            return 0;
        }
    }
}
