// The start: plays the Unity player for the project's scenes (Unity itself is absent here).
// It sets the player's options, builds each scene in code when it is loaded (host/Scenes),
// runs the frame loop and reads the user's input as commands from standard input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.XR;

namespace Host
{
    public class Options
    {
        public string Server = "http://127.0.0.1:8080/";
        public string Data = Path.Combine(Directory.GetCurrentDirectory(), "data", "player");
        public bool Xr;
        public RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;

        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--server": o.Server = args[++i]; break;
                    case "--data": o.Data = Path.GetFullPath(args[++i]); break;
                    case "--xr": o.Xr = true; break;
                    case "--platform": o.Platform = Enum.Parse<RuntimePlatform>(args[++i]); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            return o;
        }
    }

    public static class Program
    {
        public static Options Current;

        /// <summary>Sets the player's options and loads the first scene, LoginMenu.</summary>
        public static void Setup(Options o)
        {
            Current = o;
            Directory.CreateDirectory(o.Data);
            Player.PersistentDataPath = o.Data;
            Player.Platform = o.Platform;
            XRSettings.enabled = o.Xr;
            Player.SceneBuilder = Scenes.Build;
            Player.LoadScene("LoginMenu");
        }

        public static int Main(string[] args)
        {
            Options o;
            try { o = Options.Parse(args); }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: host --server URL [--data DIR] [--xr] [--platform NAME]");
                return 2;
            }
            Setup(o);
            Player.RunSeconds(Commands.SettleSeconds);
            string line;
            while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string output = Commands.Run(line);
                if (!string.IsNullOrEmpty(output)) Console.WriteLine(output);
            }
            return 0;
        }
    }

    /// <summary>Builds the scene that SceneManager loads, as Unity's scene files would.</summary>
    public static class Scenes
    {
        public static void Build(string name)
        {
            switch (name)
            {
                case "LoginMenu": LoginMenuScene.Build(Program.Current); break;
                case "Supermarket": SupermarketScene.Build(Program.Current); break;
                case "ItemsEditor": ItemsEditorScene.Build(Program.Current); break;
                default: Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); break;
            }
        }
    }
}
