/*
 * Checks three parts of the game's base code directly, without booting the game: file storage with
 * its backup copy, the typed event hub, and polygon triangulation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alpha;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FoundationTests
    {
        /// <summary>
        /// A one-string value for Storage that writes its text with BinaryWriter and reads it back
        /// in the same order.
        /// </summary>
        class Note : ISerializable
        {
            public string Text;
            public void Serialize(BinaryWriter writer) { writer.Write(Text); }
            public void Deserialize(BinaryReader reader) { Text = reader.ReadString(); }
        }

        static string FreshDataPath()
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Pointing Host.PersistentDataPath at a new directory gives the test empty storage of
            // its own.
            Host.PersistentDataPath = dir;
            return dir;
        }

        [Fact]
        public void StorageKeepsBackupAndFallsBackToIt()
        {
            var dir = FreshDataPath();
            // The second save keeps the first as the _old copy and leaves no _tmp file behind.
            Storage.Save(new Note { Text = "first" }, "note");
            Storage.Save(new Note { Text = "second" }, "note");
            Assert.True(File.Exists(Path.Combine(dir, "note_old.dat")));
            Assert.False(File.Exists(Path.Combine(dir, "note_tmp.dat")));

            var read = new Note();
            Assert.True(Storage.Load(read, "note"));
            Assert.Equal("second", read.Text);

            // a broken current file: the _old copy is read instead
            File.WriteAllBytes(Path.Combine(dir, "note.dat"), new byte[] { 200 });
            read = new Note();
            Assert.True(Storage.Load(read, "note"));
            Assert.Equal("first", read.Text);

            // Once Delete has run, Load finds nothing to read and returns false.
            Storage.Delete("note");
            Assert.False(Storage.FileExists("note"));
            Assert.False(Storage.Load(new Note(), "note"));
        }

        class Other : GameEvent { }

        [Fact]
        public void EventsReachListenersOfTheirTypeUntilRemoved()
        {
            var got = new List<int>();
            // Added twice and removed once, the listener gets 7 exactly once and never gets 8: a
            // repeated add counts once and one remove ends it, and an event of another type never
            // reaches it.
            Events.EventDelegate<CoinsChangedEvent> listener = e => got.Add(e.Coins);
            Events.Instance.AddListener(listener);
            Events.Instance.AddListener(listener);
            Events.Instance.Raise(new CoinsChangedEvent(7));
            Events.Instance.Raise(new Other());
            Events.Instance.RemoveListener(listener);
            Events.Instance.Raise(new CoinsChangedEvent(8));
            Assert.Equal(new[] { 7 }, got);
        }

        [Fact]
        public void TriangulatorCutsPolygonsOfEitherWinding()
        {
            var square = new List<Vector3> { new Vector3(0, 0), new Vector3(1, 0), new Vector3(1, 1), new Vector3(0, 1) };
            // A square's four corners give two triangles, so six indices.
            var ccw = Triangulator.Triangulate(square);
            Assert.Equal(6, ccw.Length);
            square.Reverse();
            // Reversing the list gives the other winding; the second argument is added to each
            // index, so corners 0 to 3 come back as 10 to 13.
            var cw = Triangulator.Triangulate(square, 10);
            Assert.Equal(6, cw.Length);
            Assert.All(cw, i => Assert.InRange(i, 10, 13));
            // an L shape of six corners gives four triangles
            var l = new List<Vector3> { new Vector3(0, 0), new Vector3(2, 0), new Vector3(2, 1), new Vector3(1, 1), new Vector3(1, 2), new Vector3(0, 2) };
            Assert.Equal(12, Triangulator.Triangulate(l).Length);
            // Two points make no polygon, so no triangles come back.
            Assert.Empty(Triangulator.Triangulate(new List<Vector3> { Vector3.zero, Vector3.zero }));
        }
    }
}
