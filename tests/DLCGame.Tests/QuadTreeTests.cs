/*
 * Exercises the generic quad tree in isolation, with no game running. Two helpers build the trees:
 * one inserts named 2 by 2 boxes, and the other queries a square and returns the names it finds,
 * sorted. The tests check four things: results after the tree splits, items that move (including
 * out past the root and back), growing the tree to fit a far insert, and deleting an item.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Spatial;
using Microsoft.Xna.Framework;
using Xunit;

namespace DLCGame.Tests
{
    public class QuadTreeTests
    {
        private static List<string> Query(QuadTree<string> tree, Vector2 center, float size)
        {
            var found = new List<QuadTreeItem<string>>();
            tree.Query(new AABB(center, size, size), ref found);
            // Sorting by name makes each assertion compare a set of names, whatever order the tree
            // visits its nodes in.
            return found.Select(i => i.Entity).OrderBy(s => s).ToList();
        }

        private static QuadTreeItem<string> Add(QuadTree<string> tree, string name, float x, float y)
        {
            // Each item is a 2 by 2 box centred on (x, y).
            var item = new QuadTreeItem<string>(new AABB(new Vector2(x, y), 2f, 2f), name);
            tree.Insert(item);
            return item;
        }

        [Fact]
        public void QueryFindsEachOverlappingItemOnceAfterSplits()
        {
            var tree = new QuadTree<string>(new AABB(Vector2.Zero, 100f, 100f), 2, false, 0);
            Add(tree, "a", -30, -30);
            Add(tree, "b", 30, 30);
            // The box spans -1 to 1 on both axes, so it crosses both axes of the root.
            Add(tree, "c", 0, 0);     // straddles every quadrant
            Add(tree, "d", 31, 29);
            Add(tree, "e", -40, 40);

            // A 6 by 6 square at (30, 30) reaches from 27 to 33, which takes in b and d but not a,
            // c or e.
            Assert.Equal(new[] { "b", "d" }, Query(tree, new Vector2(30, 30), 6));
            Assert.Equal(new[] { "c" }, Query(tree, new Vector2(0, 0), 1));
            var all = new List<QuadTreeItem<string>>();
            // Five items inserted give five collected, so an item kept across several quadrants is
            // still listed once.
            tree.GetAllItems(ref all);
            Assert.Equal(5, all.Count);
        }

        [Fact]
        public void MovedItemIsFoundOnlyWhereItNowIs()
        {
            var tree = new QuadTree<string>(new AABB(Vector2.Zero, 100f, 100f), 1, false, 0);
            var mover = Add(tree, "m", -30, -30);
            Add(tree, "x", 30, -30);
            Add(tree, "y", -30, 30);

            // Only the item's position is set; the queries below show the tree then finds it at
            // the new place and not the old one.
            mover.Position = new Vector2(30, 30);

            Assert.Empty(Query(tree, new Vector2(-30, -30), 4));
            Assert.Equal(new[] { "m" }, Query(tree, new Vector2(30, 30), 4));

            // Out past the root and back in again.
            mover.Position = new Vector2(500, 0);
            Assert.Equal(new[] { "m" }, Query(tree, new Vector2(500, 0), 4));
            mover.Position = new Vector2(10, 10);
            Assert.Empty(Query(tree, new Vector2(500, 0), 4));
            Assert.Equal(new[] { "m" }, Query(tree, new Vector2(10, 10), 4));
        }

        [Fact]
        public void InsertOutsideGrowsTheTreeAndDeleteRemoves()
        {
            var tree = new QuadTree<string>(new AABB(Vector2.Zero, 10f, 10f), 4, true, 2);
            Add(tree, "in", 1, 1);
            var far = Add(tree, "far", 50, -40);

            // A head that contains the far box shows the tree grew past its first 10 by 10 bounds
            // instead of refusing the insert.
            Assert.True(tree.Head.AABB.Contains(far.AABB));
            Assert.Equal(new[] { "far", "in" }, Query(tree, Vector2.Zero, 200));

            far.Delete();
            Assert.Equal(new[] { "in" }, Query(tree, Vector2.Zero, 200));
        }
    }
}
