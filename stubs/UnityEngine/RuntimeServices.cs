// Part of the stand-in for the Unity engine (not the engine itself): Time, Input, Application,
// Screen and Debug, fed by the host (see Host in RuntimeHost.cs).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

    public static class Time {
        public static float deltaTime { get { return RuntimeCore.DeltaTime; } }
        public static float time { get { return (float)RuntimeCore.Time; } }
    }

    // The pointer and keys the host set, as seen during a frame (Host.SetPointer, Host.PressKey).
    public static class Input {
        public static Vector3 mousePosition { get { return RuntimeInput.Position; } }
        public static bool multiTouchEnabled { set { } }     // one pointer here either way

        // Callers ask for button 0, the host's pointer.
        public static bool GetMouseButtonDown(int button) { return RuntimeInput.Pressed && !RuntimeInput.WasPressed; }
        public static bool GetMouseButton(int button) { return RuntimeInput.Pressed; }
        public static bool GetMouseButtonUp(int button) { return !RuntimeInput.Pressed && RuntimeInput.WasPressed; }
        public static bool GetKeyDown(KeyCode key) { return RuntimeInput.KeysDown.Contains(key); }
    }

    internal static class RuntimeInput {
        static Vector2 _pendingPos;
        static bool _pendingPressed;
        static readonly HashSet<KeyCode> PendingKeys = new HashSet<KeyCode>();

        public static Vector3 Position;
        public static bool Pressed, WasPressed;
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        public static void Reset() {
            _pendingPos = Vector2.zero;
            _pendingPressed = false;
            PendingKeys.Clear();
            Position = Vector3.zero;
            Pressed = WasPressed = false;
            KeysDown.Clear();
        }

        public static void SetPointer(Vector2 pos, bool pressed) {
            _pendingPos = pos;
            _pendingPressed = pressed;
        }

        public static void PressKey(KeyCode key) { PendingKeys.Add(key); }

        // Edge detection at the start of a frame.
        public static void BeginFrame() {
            WasPressed = Pressed;
            Pressed = _pendingPressed;
            Position = new Vector3(_pendingPos.x, _pendingPos.y, 0f);
            KeysDown.Clear();
            KeysDown.UnionWith(PendingKeys);
            PendingKeys.Clear();
        }

        public static void EndFrame() { KeysDown.Clear(); }
    }

    public static class Application {
        public static string persistentDataPath {
            get {
                var p = Host.PersistentDataPath;
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { set { } }      // frames run when the host asks

        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class Screen {
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
    }

    // Everything goes to Host.Log as plain text.
    public static class Debug {
        static void Write(object message) { Host.Log(message.ToString()); }

        public static void Log(object message) { Write(message); }
        public static void LogError(object message) { Write(message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(exception); }
    }
}
