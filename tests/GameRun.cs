using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Starts the game as the start (example/) does and drives it with the start's commands.
    /// A game keeps static state as a process does, so each test that starts it runs in its own
    /// fresh copy of the game's assemblies: `if (GameRun.Elsewhere(this)) return;` at the top of a
    /// test runs that test again in a fresh copy; InFreshGame runs one part of a test there.
    /// </summary>
    static class GameRun
    {
        public static readonly List<string> Log = new List<string>();

        class FreshContext : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                if (name.Name == "Game" || name.Name == "Example" || name.Name == "Tests")
                    return LoadFromAssemblyPath(path);
                return null;
            }
        }

        public static bool Elsewhere(object test, [CallerMemberName] string method = null)
        {
            if (AssemblyLoadContext.GetLoadContext(typeof(GameRun).Assembly) != AssemblyLoadContext.Default)
                return false;
            InFreshGame(test, method);
            return true;
        }

        public static void InFreshGame(object test, string method, params object[] args)
        {
            var tests = new FreshContext().LoadFromAssemblyPath(typeof(GameRun).Assembly.Location);
            var type = tests.GetType(test.GetType().FullName);
            try
            {
                type.GetMethod(method).Invoke(Activator.CreateInstance(type), args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public static string NewDataPath()
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Boot(string dataPath = null, int seed = 1)
        {
            dataPath = dataPath ?? NewDataPath();
            UnityEngine.Random.InitState(seed);
            Log.Clear();
            Start.Boot(dataPath);
            Host.Log = s => Log.Add(s);
            return dataPath;
        }

        public static string Run(params string[] commands)
        {
            string shown = "";
            foreach (var c in commands)
            {
                shown = Start.Run(c);
                Host.Frame();
                Host.Frame();
            }
            return shown;
        }

        public static string Screen()
        {
            return Host.DescribeScreen();
        }

        /// <summary>Boots and taps the main page, then waits for Gameplay to slide in.</summary>
        public static string BootToGameplay(string dataPath = null, int seed = 1)
        {
            dataPath = Boot(dataPath, seed);
            Run("wait 3", "tap 320 500", "wait 2");
            return dataPath;
        }
    }
}
