// Part of the stand-in for the Unity engine (not the engine itself): coroutines and what they
// yield — null (next frame, after Update), WaitForSeconds (game time), WaitForEndOfFrame, a
// nested IEnumerator, a Coroutine, WWW and AsyncOperation (until done) — and WWW itself, a real
// HTTP GET through HttpClient.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float rtSeconds;
        public WaitForSeconds(float seconds) { rtSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Until, Child }

        internal readonly MonoBehaviour rtOwner;
        internal readonly IEnumerator rtRoutine;
        internal Wait rtWait;
        internal long rtFrame;          // yielded in this frame
        internal double rtDue;          // WaitForSeconds: game time due
        internal Func<bool> rtUntil;    // WWW / AsyncOperation
        internal Coroutine rtChild;     // nested IEnumerator run on our behalf
        internal bool rtDone;
        internal readonly List<Coroutine> rtWaiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            rtOwner = owner;
            rtRoutine = routine;
        }
    }

    public class AsyncOperation : YieldInstruction {
        internal bool rtDone;
        internal AsyncOperation() { }
        public bool isDone { get { return rtDone; } }
        public float progress { get { return rtDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; }
    }

    // HTTP GET; a failed request sets error.
    public class WWW : IDisposable {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string _url;
        volatile bool _done;
        string _text = "";
        string _error;
        byte[] _bytes = new byte[0];

        public WWW(string url) {
            _url = url;
            Task.Run(() => Get());
        }

        async Task Get() {
            try {
                using(var resp = await Client.GetAsync(_url).ConfigureAwait(false)) {
                    _bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    _text = System.Text.Encoding.UTF8.GetString(_bytes);
                    if(!resp.IsSuccessStatusCode)
                        _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch(Exception e) {
                _error = e.Message;
                if(string.IsNullOrEmpty(_error))
                    _error = e.GetType().Name;
            }
            finally {
                _done = true;
            }
        }

        public string url { get { return _url; } }
        public bool isDone { get { return _done; } }
        public string text { get { return _done ? _text : ""; } }
        public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
        public string error { get { return _done ? _error : null; } }
        public void Dispose() { }
    }

    internal static class RuntimeCoroutines {
        static readonly List<Coroutine> Running = new List<Coroutine>();

        public static void Reset() { Running.Clear(); }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
            if(routine == null)
                throw new NullReferenceException("StartCoroutine: routine is null");
            if(owner.rtDestroyed || owner.rtGo == null || owner.rtGo.rtAsset || !owner.rtGo.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            Running.Add(co);
            Step(co);
            return co;
        }

        static bool OwnerAlive(Coroutine co) {
            return !co.rtOwner.rtDestroyed && co.rtOwner.rtGo.activeInHierarchy;
        }

        // Runs the routine to its next yield and decides what it waits for.
        static void Step(Coroutine co) {
            if(co.rtDone)
                return;
            if(!OwnerAlive(co)) {
                Stop(co);
                return;
            }
            co.rtWait = Coroutine.Wait.None;
            bool more;
            try {
                more = co.rtRoutine.MoveNext();
            }
            catch(Exception e) {
                Debug.LogException(e);
                more = false;
            }
            if(co.rtDone)
                return;     // stopped from inside
            if(!more) {
                Finish(co);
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
                var w = (WWW)y;
                co.rtWait = Coroutine.Wait.Until;
                co.rtUntil = () => w.isDone;
            }
            else if(y is AsyncOperation) {
                var op = (AsyncOperation)y;
                co.rtWait = Coroutine.Wait.Until;
                co.rtUntil = () => op.isDone;
            }
            else if(y is Coroutine) {
                var other = (Coroutine)y;
                if(other.rtDone)
                    co.rtWait = Coroutine.Wait.NextFrame;
                else {
                    co.rtWait = Coroutine.Wait.Child;
                    other.rtWaiters.Add(co);
                }
            }
            else if(y is IEnumerator) {
                var child = new Coroutine(co.rtOwner, (IEnumerator)y);
                co.rtWait = Coroutine.Wait.Child;
                co.rtChild = child;
                child.rtWaiters.Add(co);
                Running.Add(child);
                Step(child);
            }
            else
                co.rtWait = Coroutine.Wait.NextFrame;
        }

        // A finished routine resumes whoever waits on it at once.
        static void Finish(Coroutine co) {
            co.rtDone = true;
            Running.Remove(co);
            foreach(var w in co.rtWaiters.ToArray())
                if(!w.rtDone && w.rtWait == Coroutine.Wait.Child) {
                    w.rtChild = null;
                    Step(w);
                }
            co.rtWaiters.Clear();
        }

        public static void Stop(Coroutine co) {
            if(co == null || co.rtDone)
                return;
            co.rtDone = true;
            Running.Remove(co);
            if(co.rtChild != null)
                Stop(co.rtChild);
            foreach(var w in co.rtWaiters)
                if(!w.rtDone && w.rtWait == Coroutine.Wait.Child && w.rtChild != co)
                    w.rtWait = Coroutine.Wait.NextFrame;
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine) {
            foreach(var co in Running.ToArray())
                if(co.rtOwner == owner && co.rtRoutine == routine)
                    Stop(co);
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
                    case Coroutine.Wait.Until: due = co.rtUntil(); break;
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
