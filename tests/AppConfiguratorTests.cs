using System;
using System.IO;
using System.Threading;
using ralnoBex.Ads;
using UnityEngine;
using Xunit;

namespace Tests {
    // The engine stand-in is global state: tests that drive it share one collection.
    [Collection("Host")]
    public class AppConfiguratorTests {
        const string Saved = "{\"AdMediator\":{\"from\":\"saved\"}}";

        // Writes a string the way the game's AppConfigurator stores its config.
        class TextFile : ISerializable {
            public string Json;
            public void Serialize(BinaryWriter writer) { writer.Write(Json); }
            public void Deserialize(BinaryReader reader) { Json = reader.ReadString(); }
        }

        static AppConfigurator Start(string savedJson) {
            Host.Reset();
            Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "appconf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Host.PersistentDataPath);
            if (savedJson != null)
                Storage.Save(new TextFile { Json = savedJson }, "appconfig");
            var conf = new GameObject("AppConfigurator").AddComponent<AppConfigurator>();
            conf.Load();
            return conf;
        }

        static string AdSection(AppConfigurator conf) {
            var acs = (AdMediatorACS)conf.Services[0];
            return acs.Section == null ? null : acs.Section.ToJsonString();
        }

        [Fact]
        public void LoadUsesTheBundledConfigWhenNothingIsSaved() {
            var conf = Start(null);
            Assert.NotNull(AdSection(conf));
            Assert.DoesNotContain("saved", conf.Config.ToJson().ToJsonString());
        }

        [Fact]
        public void LoadPrefersTheSavedConfig() {
            var conf = Start(Saved);
            Assert.Contains("saved", conf.Config.ToJson().ToJsonString());
            Assert.Contains("saved", AdSection(conf));
        }

        [Fact]
        public void FailedDownloadKeepsTheLoadedConfig() {
            var conf = Start(Saved);
            Assert.True(conf.IsDownloading);
            // No network here: the download fails; frames run until it is over (30 s at most).
            for (int i = 0; i < 600 && conf.IsDownloading; i++) {
                Host.Frame();
                Thread.Sleep(50);
            }
            Assert.False(conf.IsDownloading);
            Assert.Contains("saved", conf.Config.ToJson().ToJsonString());
            Assert.Contains("saved", AdSection(conf));
            var file = new TextFile();
            Assert.True(Storage.Load(file, "appconfig"));
            Assert.Equal(Saved, file.Json);
        }
    }
}
