using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests {
    public class AppConfiguratorTests {
        const string Saved = "{\"AdMediator\":{\"from\":\"saved\"}}";

        // Writes a string the way the game's AppConfigurator stores its config.
        class TextFile : ISerializable {
            public string Json;
            public void Serialize(BinaryWriter writer) { writer.Write(Json); }
            public void Deserialize(BinaryReader reader) { Json = reader.ReadString(); }
        }

        static AppConfigurator Start(string savedJson, List<string> log) {
            Host.Reset();
            Host.Log = log.Add;
            Host.PersistentDataPath = GameRun.NewDataPath();
            if (savedJson != null)
                Storage.Save(new TextFile { Json = savedJson }, "appconfig");
            var conf = new GameObject("AppConfigurator").AddComponent<AppConfigurator>();
            conf.Load();
            return conf;
        }

        [Fact]
        public void LoadPrefersTheSavedConfigToTheBundledOne() {
            var log = new List<string>();
            Assert.DoesNotContain("saved", Start(null, log).Config.ToJson().ToJsonString());
            Assert.Contains("saved", Start(Saved, log).Config.ToJson().ToJsonString());
        }

        [Fact]
        public void FailedDownloadKeepsTheLoadedConfig() {
            var log = new List<string>();
            var conf = Start(Saved, log);
            // No network here: the download fails; frames run until it says so (30 s at most).
            var until = DateTime.Now.AddSeconds(35);
            while (!log.Exists(l => l.Contains("download failed")) && DateTime.Now < until)
                Host.Frame();
            Assert.Contains(log, l => l.Contains("download failed"));
            Assert.Contains("saved", conf.Config.ToJson().ToJsonString());
            var file = new TextFile();
            Assert.True(Storage.Load(file, "appconfig"));
            Assert.Equal(Saved, file.Json);
        }
    }
}
