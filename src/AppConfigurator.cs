//--------------------------------------------------
// AppConfigurator
//--------------------------------------------------
using System.IO;
using UnityEngine;
using ralnoBex.Ads;
using ralnoBex.AppConfigurator;


//--------------------------------------------------
// AppConfigurator class
//--------------------------------------------------
public class AppConfigurator : ralnoBex.AppConfigurator.AppConfigurator {
    /// <summary>
    /// Uses an existing configurator in the scene if there is one, otherwise creates one on a new
    /// object.
    /// </summary>
    static AppConfigurator _instance;

    public static AppConfigurator Instance {
        get {
            if(_instance == null) {
                _instance = FindObjectOfType<AppConfigurator>();
                if(_instance == null)
                    _instance = new GameObject("AppConfigurator").AddComponent<AppConfigurator>();
            }
            return _instance;
        }
    }

    public override string Url { get { return "http://appconfdata.ixlaria.com/crossy-maze"; } }

    // Register services for each interested sections
    protected override void RegisterServices() {
        // The ad mediator service receives its section of the remote config.
        AddService(new AdMediatorACS());
    }

    protected override AppConfig LoadDefaultConfig() {
        // The config bundled with the app, used when no downloaded config is available.
        var r = Resources.Load<TextAsset>("appconf"); // Resources/appconf.bytes
        return new AppConfig(r.text);
    }

    /// <summary>
    /// Stores the whole config as one length-prefixed string through the binary reader and writer.
    /// </summary>
    class ConfigFile : ISerializable {
        public string Json;

        public void Deserialize(BinaryReader reader) {
            Json = reader.ReadString();
        }

        public void Serialize(BinaryWriter writer) {
            writer.Write(Json);
        }
    }

    protected override AppConfig LoadConfig() {
        var file = new ConfigFile();
        Storage.Load(file, "appconfig");
        // Json stays null when nothing was stored, and then null is returned instead of a config.
        if(file.Json != null)
            return new AppConfig(file.Json);
        return null;
    }

    protected override void SaveConfig(AppConfig config) {
        // Turns the config back into a JSON string so LoadConfig can rebuild it later.
        var file = new ConfigFile { Json = config.ToJson().ToJsonString() };
        Storage.Save(file, "appconfig");
    }
}
