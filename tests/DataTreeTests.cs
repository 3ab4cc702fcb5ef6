/*
 * Checks DataTree, a store of values reached by dotted paths. A path walks nested nodes, and a
 * missing node, missing value or value of another type gives the caller's default. Count counts
 * only direct children. SetNode stores the node object itself, and Remove drops a whole branch.
 * Storage saves a tree to a file under Host.PersistentDataPath and loads it back. Each test builds
 * its own trees, and only the last one touches files.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests {
    public class DataTreeTests {
        [Fact]
        public void PathsReachNestedNodesAndMissingOnesGiveDefaults() {
            var tree = new DataTree();
            tree.SetInt32("Portal.Level", 7, true);
            tree.SetString("Player.Name", "hero");
            tree.SetBoolean("Player.Flags.Rated", true);

            Assert.Equal(7, tree.GetInt32("Portal.Level", -1));
            Assert.Equal(7, tree.GetNode("Portal").GetInt32("Level", -1));
            Assert.Equal("hero", tree.GetString("Player.Name", null));
            Assert.True(tree.GetNode("Player.Flags").GetBoolean("Rated", false));

            Assert.Equal(-1, tree.GetInt32("Portal.Coins", -1));
            Assert.Equal(-1, tree.GetInt32("Nowhere.Level", -1));
            // Level holds a number, not a node, so a path that goes on past it gives the default.
            Assert.Equal("none", tree.GetString("Portal.Level.Name", "none"));
            // Player.Name holds a string, so asking for it as a boolean gives the default true.
            Assert.True(tree.GetBoolean("Player.Name", true));   // other type: default
            Assert.Null(tree.GetNode("Nowhere.Deeper"));
            // Looking up Nowhere.Deeper made no nodes along the way. Passing true, as on the next
            // line, creates both Made and Made.Here.
            Assert.Null(tree.GetNode("Nowhere"));                 // the look-up created nothing
            Assert.NotNull(tree.GetNode("Made.Here", true));
            Assert.NotNull(tree.GetNode("Made"));
        }

        [Fact]
        public void CountIsDirectChildrenSoIndexedListsGrow() {
            // GameData.AddGift appends at Count(); BoosterBar.Load reads "i.Type" for i < Count().
            var boosters = new DataTreeNode();
            for (int i = 0; i < 3; i++) {
                var item = new DataTreeNode();
                item.SetInt32("Type", 10 + i, true);
                item.SetInt32("Count", 1, true);
                // The key is the current count, so three appends give keys "0", "1" and "2", and
                // 2.Type reads 12.
                boosters.SetNode(boosters.Count().ToString(), item, true);
            }
            Assert.Equal(3, boosters.Count());
            Assert.Equal(12, boosters.GetInt32("2.Type", -1));
            Assert.Equal(2, boosters.GetNode("0").Count());
        }

        [Fact]
        public void SetNodeKeepsTheNodeItselfSoLaterWritesLandInTheTree() {
            // Level.Save adds "Cells" first and fills it afterwards.
            var level = new DataTree();
            var cells = new DataTree();
            // Cells is still empty when it is added. The write below shows up in level only
            // because the same node object is stored.
            level.SetNode("Cells", cells);
            cells.SetInt32("0.1.Object.0", 5);
            Assert.Equal(5, level.GetInt32("Cells.0.1.Object.0", -1));
            Assert.Equal(1, level.GetNode("Cells.0.1.Object").Count());
        }

        [Fact]
        public void RemoveTakesOutTheWholeBranchAndOnlyIt() {
            var tree = new DataTree();
            tree.SetInt32("Portal.Level", 3);
            tree.SetInt32("Portal.Coins", 4);
            tree.SetInt32("Player.Coins", 9);

            var portal = tree.GetNode("Portal");
            tree.Remove("Portal");
            // Removing a path that does not exist changes nothing.
            tree.Remove("Missing.Path");

            Assert.Null(tree.GetNode("Portal"));
            Assert.Equal(0, tree.GetInt32("Portal.Level", 0));
            // Only Player is left at the top level.
            Assert.Equal(1, tree.Count());
            Assert.Equal(9, tree.GetInt32("Player.Coins", -1));
            // A node taken out before Remove keeps its own children.
            Assert.Equal(3, portal.GetInt32("Level", -1));   // a node taken before stays readable

            tree.Remove("Player.Coins");
            // Removing a leaf leaves its parent in place with zero children.
            Assert.Equal(0, tree.GetNode("Player").Count());
        }

        [Fact]
        public void NestedTreeRoundTripsThroughStorage() {
            // A new directory for each run keeps files from earlier runs out of this test.
            Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "datatree-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Host.PersistentDataPath);

            var saved = new DataTree();
            saved.SetInt32("Player.Coins", -42);
            saved.SetBoolean("Passed", true);
            saved.SetString("TargetColor", "0.5 1 0 1");
            saved.SetString("Empty", "");
            var level = new DataTree();
            level.SetInt32("0.0.Tile", 2);
            level.SetInt32("0.1.Object.0", 5);
            level.SetInt32("0.1.Object.1", 6);
            saved.SetNode("Level", level);
            Storage.Save(saved, "tree");

            var loaded = new DataTree();
            loaded.SetInt32("Stale", 1);   // loading replaces what was there
            Assert.True(Storage.Load(loaded, "tree"));

            Assert.Equal(0, loaded.GetInt32("Stale", 0));
            Assert.Equal(-42, loaded.GetInt32("Player.Coins", 0));
            Assert.True(loaded.GetBoolean("Passed", false));
            Assert.Equal("0.5 1 0 1", loaded.GetString("TargetColor", null));
            // An empty string loads back as "", not as the null default.
            Assert.Equal("", loaded.GetString("Empty", null));
            Assert.Equal(2, loaded.GetInt32("Level.0.0.Tile", 0));
            Assert.Equal(2, loaded.GetNode("Level.0.1.Object").Count());
            Assert.Equal(6, loaded.GetInt32("Level.0.1.Object.1", 0));
            // Five top-level children: Player, Passed, TargetColor, Empty and Level. Stale is
            // gone.
            Assert.Equal(5, loaded.Count());

            // A file that is not a tree fails to load and leaves the tree as it was.
            File.WriteAllBytes(Path.Combine(Host.PersistentDataPath, "junk.dat"), new byte[] { 1, 2, 3 });
            // Three arbitrary bytes are not a saved tree, so Load returns false and the tree keeps
            // Player.Coins at -42.
            Assert.False(Storage.Load(loaded, "junk"));
            Assert.Equal(-42, loaded.GetInt32("Player.Coins", 0));
        }
    }
}
