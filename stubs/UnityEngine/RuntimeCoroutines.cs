// Part of the stand-in for the Unity engine (not the engine itself): coroutines and what they
// yield — null (next frame, after Update), WaitForSeconds (game time), WaitForEndOfFrame and
// WWW (until done) — and WWW itself, a real HTTP GET through HttpClient.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {

    public sealed class WaitForSeconds {
        internal readonly float rtSeconds;
        public WaitForSeconds(float seconds) { rtSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public sealed class Coroutine {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Until }

        internal readonly MonoBehaviour rtOwner;
        internal readonly IEnumerator rtRoutine;
        internal Wait rtWait;
        internal long rtFrame;          // yielded in this frame
        internal double rtDue;          // WaitForSeconds: game time due
        internal WWW rtWww;             // Until: done when this is
        internal bool rtDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            rtOwner = owner;
            rtRoutine = routine;
        }
    }

    public class AsyncOperation {
        internal bool rtDone;
        internal AsyncOperation() { }
        public bool isDone { get { return rtDone; } }
    }

    // HTTP GET to Host.WebServer with the URL's path and query; a failed request sets error.
    public class WWW {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string _url;
        volatile bool _done;
        string _text = "";
        string _error;

        public WWW(string url) {
            _url = "http://" + Host.WebServer + new Uri(url).PathAndQuery;
            Task.Run(() => Get());
        }

        async Task Get() {
            try {
                using(var resp = await Client.GetAsync(_url).ConfigureAwait(false)) {
                    _text = System.Text.Encoding.UTF8.GetString(await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                    if(!resp.IsSuccessStatusCode)
                        _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch(Exception e) {
                _error = e.Message;
            }
            finally {
                _done = true;
            }
        }

        public bool isDone { get { return _done; } }
        public string text { get { return _done ? _text : ""; } }
        public string error { get { return _done ? _error : null; } }
    }

    internal static class RuntimeCoroutines {
        static readonly List<Coroutine> Running = new List<Coroutine>();

        public static void Reset() { Running.Clear(); }

        // Callers start routines on active objects; destroying or deactivating them stops their routines.
        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
            var co = new Coroutine(owner, routine);
            Running.Add(co);
            Step(co);
            return co;
        }

        // Runs the routine to its next yield and decides what it waits for.
        static void Step(Coroutine co) {
            co.rtWait = Coroutine.Wait.None;
            bool more;
            try {
                more = co.rtRoutine.MoveNext();
            }
            catch(Exception e) {
                Debug.LogException(e);
                more = false;
            }
            if(!more) {
                Stop(co);
                return;
            }
            var y = co.rtRoutine.Current;
            co.rtFrame = RuntimeCore.FrameIndex;
            if(y is WaitForSeconds) {
                co.rtWait = Coroutine.Wait.Seconds;
                co.rtDue = RuntimeCore.Time + ((WaitForSeconds)y).rtSeconds;
            }
            else if(y is WaitForEndOfFrame) {
                co.rtWait = Coroutine.Wait.EndOfFrame;
                // This frame's end if we are before it, else the next one's.
                if(RuntimeCore.InFrame && !RuntimeCore.InEndOfFrame)
                    co.rtFrame--;
            }
            else if(y is WWW) {
                co.rtWait = Coroutine.Wait.Until;
                co.rtWww = (WWW)y;
            }
            else
                co.rtWait = Coroutine.Wait.NextFrame;
        }

        public static void Stop(Coroutine co) {
            co.rtDone = true;
            Running.Remove(co);
        }

        public static void StopAll(MonoBehaviour owner) {
            foreach(var co in Running.ToArray())
                if(ReferenceEquals(co.rtOwner, owner))
                    Stop(co);
        }

        // Coroutine phase of the frame (after Update).
        public static void ResumeDue() {
            foreach(var co in Running.ToArray()) {
                if(co.rtDone || co.rtFrame >= RuntimeCore.FrameIndex)
                    continue;
                bool due;
                switch(co.rtWait) {
                    case Coroutine.Wait.NextFrame: due = true; break;
                    case Coroutine.Wait.Seconds: due = RuntimeCore.Time + 1e-6 >= co.rtDue; break;
                    case Coroutine.Wait.Until: due = co.rtWww.isDone; break;
                    default: due = false; break;
                }
                if(due)
                    Step(co);
            }
        }

        // End of the frame: WaitForEndOfFrame routines.
        public static void ResumeEndOfFrame() {
            foreach(var co in Running.ToArray())
                if(!co.rtDone && co.rtWait == Coroutine.Wait.EndOfFrame && co.rtFrame < RuntimeCore.FrameIndex)
                    Step(co);
        }
    }
}
