using System;
using System.IO;
using Host;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One run of the program: the server replacement on a fresh copy of the seed data, and the
    /// host's LoginMenu started against it, driven with the host's own commands.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public readonly StoreServer.Server Server;
        public readonly string ServerData, PlayerData;
        readonly string root;

        public Session(bool xr = false, string platform = "WindowsPlayer")
        {
            root = Path.Combine(Path.GetTempPath(), "store-test-" + Guid.NewGuid().ToString("N"));
            ServerData = Path.Combine(root, "server");
            PlayerData = Path.Combine(root, "player");
            Server = new StoreServer.Server(ServerData);
            Server.Start(StoreServer.Server.FreePort());
            Start(xr, platform);
        }

        /// <summary>Starts the program (again): a fresh player on the same data folders.</summary>
        public void Start(bool xr = false, string platform = "WindowsPlayer")
        {
            Player.Reset();
            StoreManeger.Login.isLoggedIn = false;
            Switch_Mode.isAdmin = false;
            VersionChecker.isVersionCheckDone = false;
            var options = Options.Parse(new[] { "--server", Server.BaseUrl, "--data", PlayerData, "--platform", platform });
            options.Xr = xr;
            Program.Setup(options);
            Assert.True(Player.RunUntil(() => StoreManeger.StoreData.ins != null && StoreManeger.StoreData.ins.storeDataIsLoaded, 30), "the stores did not load");
        }

        public string Run(string command) => Commands.Run(command);

        public string Show(string target) => Commands.Run("show " + target);

        public bool Until(Func<bool> condition, float seconds = 20) => Player.RunUntil(condition, seconds);

        public void Dispose()
        {
            Player.Reset();
            Server.Dispose();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}
