/*
 * Runs a small Python server that serves a JSON config on a free loopback port, and points the
 * game at it through the GAME_WEB_SERVER variable. It then starts two fresh games in turn on the
 * same data directory. The first must download the config, save appconfig.dat and switch to the
 * served values. The second starts after the server is killed, so it must load the saved file at
 * boot and keep it when its download fails. The two runs share only the data directory, so their
 * order matters.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Tests {
    // ---- remote configuration, against the server stand-in (stubs/config_server.py)
    public class AppConfiguratorTests {
        /// <summary>
        /// The word "server" appears only in the served config, so finding it in the config JSON
        /// shows which config is in use.
        /// </summary>
        const string Served = "{\"AdMediator\":{\"from\":\"server\"}}";

        static string ConfigInUse() {
            return AppConfigurator.Instance.Config.ToJson().ToJsonString();
        }

        // Runs frames until the condition holds (30 s at most).
        static void Until(Func<bool> condition) {
            // The deadline is wall-clock time, and each pass runs the game for 0.1 s. The final
            // assert fails the test if the condition never held.
            var until = DateTime.Now.AddSeconds(30);
            while (!condition() && DateTime.Now < until)
                GameRun.Run("wait 0.1");
            Assert.True(condition());
        }

        public void DownloadAndSave(string dataPath) {
            GameRun.Boot(dataPath);
            // Right after boot, with no saved file, the served values are not in use yet.
            Assert.DoesNotContain("server", ConfigInUse());
            Until(() => File.Exists(Path.Combine(dataPath, "appconfig.dat")));
            Assert.Contains("server", ConfigInUse());
        }

        public void LoadTheSavedOneAndKeepItWhenTheDownloadFails(string dataPath) {
            GameRun.Boot(dataPath);
            // This game has not downloaded anything, so "server" here can only come from the file
            // the first run saved.
            Assert.Contains("server", ConfigInUse());
            Until(() => GameRun.Log.Exists(l => l.Contains("config download failed")));
            Assert.Contains("server", ConfigInUse());
        }

        [Fact]
        public void StartDownloadsTheConfigSavesItAndTheNextStartLoadsIt() {
            var dataPath = GameRun.NewDataPath();
            var served = Path.Combine(dataPath, "served.json");
            File.WriteAllText(served, Served);
            // Binding to port 0 lets the OS choose a free port. The listener is stopped again so
            // the server can bind to that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("GAME_WEB_SERVER", "127.0.0.1:" + port);
            var server = Process.Start("python3", new[] { Path.Combine(AppContext.BaseDirectory, "config_server.py"), served, port.ToString() });
            try {
                // Polls for up to 10 s until the server accepts a TCP connection.
                Assert.True(SpinWait.SpinUntil(() => Listening(port), 10000), "the server stand-in did not start");
                GameRun.InFreshGame(this, nameof(DownloadAndSave), dataPath);
                // The server is stopped between the runs so that the second game's download fails.
                server.Kill();
                server.WaitForExit();
                GameRun.InFreshGame(this, nameof(LoadTheSavedOneAndKeepItWhenTheDownloadFails), dataPath);
            }
            finally {
                // Runs even when an assert fails: it stops the server if it is still running and
                // clears the variable for later tests.
                if (!server.HasExited)
                    server.Kill();
                Environment.SetEnvironmentVariable("GAME_WEB_SERVER", null);
            }
        }

        static bool Listening(int port) {
            try {
                using (new TcpClient("127.0.0.1", port))
                    return true;
            }
            catch (SocketException) {
                return false;
            }
        }
    }
}
