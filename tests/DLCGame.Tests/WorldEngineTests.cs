/*
 * Loads scenes from small Tiled maps built in code. While a new dlcquest game loads, the map is
 * placed in both content managers' private asset caches under the campaign map's asset name, and
 * whatever the caches held is put back afterwards. The scene tests check the entities built from
 * the map objects and a player's fall, landing and jump. PhysicsManagerTests run PhysicsManager on
 * hand-made bodies with no scene. The constructor selects and loads dlcquest before each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Core;
using Core.Spatial;
using DLCLib;
using DLCLib.DLC;
using DLCLib.Physics;
using DLCLib.World.Props;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace DLCGame.Tests
{
    /// <summary>
    /// Scenes loaded as a new game loads them, from a 6x6 tile map made here: it stands in the
    /// content managers' caches for the campaign's map while the scene loads.
    /// </summary>
    [Collection("Program")]
    public class WorldEngineTests
    {
        /// <summary>
        /// A fixed 1/60 s step with zero total time, so every scene update advances the same
        /// amount.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60.0));
        private readonly ProgramFixture fixture;

        public WorldEngineTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
            DLCLib.Campaigns.CampaignManager.Instance.SetCampaign("dlcquest");
            DLCLib.Campaigns.CampaignManager.Instance.LoadCampaign();
        }

        private static TiledLib.MapObject MapObject(string type, string name, int x, int y, int width, int height, string key = null, string value = null)
        {
            TiledLib.MapObject mapObject = new TiledLib.MapObject { Type = type, Name = name, Bounds = new Rectangle(x, y, width, height) };
            if (key != null)
            {
                mapObject.Properties[key] = value;
            }
            return mapObject;
        }

        /// <summary>
        /// Solid bottom row (tops at 2.25 m); spawn at (1.25, 0.5) m, a coin, a trigger volume under
        /// the spawn, a zone around it and a sign (32 pixel tiles, objects by their pixel centres).
        /// </summary>
        private static TiledLib.Map TinyMap(bool coinLayerHasSection)
        {
            // Only the bottom row of the collision layer has tiles; null cells are empty.
            TiledLib.TileLayer collision = new TiledLib.TileLayer { Name = "collision", Width = 6, Height = 6, Tiles = new TiledLib.Tile[6, 6], LayerDepth = 0.6f };
            for (int x = 0; x < 6; x++)
            {
                collision.Tiles[x, 5] = new TiledLib.Tile();
            }

            TiledLib.MapObjectLayer objects = new TiledLib.MapObjectLayer { Name = "objects", LayerDepth = 0.4f, Objects = new List<TiledLib.MapObject>
            {
                MapObject("locator", "spawn", 64, 48, 32, 32),
                MapObject("coin", "", 0, 32, 32, 32),
                MapObject("trigger", "t1", 64, 96, 64, 32),
                MapObject("zone", "", 0, 0, 192, 192, "zoneName", "z1"),
                MapObject("sign", "", 128, 128, 32, 32, "message", "hi"),
            } };
            // Without the layer's "section" property, loading the scene throws
            // KeyNotFoundException, as the first test asserts.
            if (coinLayerHasSection)
            {
                objects.Properties["section"] = "0";
            }

            return new TiledLib.Map { Width = 6, Height = 6, Layers = new List<TiledLib.Layer>
            {
                new TiledLib.TileLayer { Name = "background", Width = 6, Height = 6, Tiles = new TiledLib.Tile[6, 6], LayerDepth = 1f },
                collision,
                objects,
                new TiledLib.TileLayer { Name = "foreground", Width = 6, Height = 6, Tiles = new TiledLib.Tile[6, 6], LayerDepth = 0f },
            } };
        }

        private Scene NewGameOn(TiledLib.Map map)
        {
            string assetName = Path.Combine("data", "map", "world2");
            // ContentManager keeps loaded assets in a non-public dictionary, reached by reflection
            // for both managers.
            PropertyInfo loadedAssets = typeof(ContentManager).GetProperty("LoadedAssets", BindingFlags.NonPublic | BindingFlags.Instance);
            List<Dictionary<string, object>> caches = new[] { DLCContentManager.Instance.BaseContentManager, DLCContentManager.Instance.CampaignContentManager }
                .Select(manager => (Dictionary<string, object>)loadedAssets.GetValue(manager)).ToList();
            // Keeps each cache's earlier entry, or null, so the finally block can restore it or
            // remove the test map. This runs even when NewGame throws, as in the test with no
            // section property.
            List<object> cached = caches.Select(cache => cache.TryGetValue(assetName, out object asset) ? asset : null).ToList();
            try
            {
                caches.ForEach(cache => cache[assetName] = map);
                return fixture.NewGame();
            }
            finally
            {
                for (int i = 0; i < caches.Count; i++)
                {
                    // A null earlier entry means the key was absent, so it is removed rather than
                    // set to null.
                    if (cached[i] == null) caches[i].Remove(assetName); else caches[i][assetName] = cached[i];
                }
            }
        }

        [Fact]
        public void MapBuildsTheObjectsItsTypesNameAndNeedsCoinSections()
        {
            Scene scene = NewGameOn(TinyMap(true));

            Assert.Equal(new Vector2(1.25f, 0.5f), scene.LocatorManager.GetPosition("spawn"));
            Assert.Single(scene.Coins);
            Assert.Equal(1, scene.Map.GetSectionCoinCount(0));
            Assert.NotNull(scene.GetTriggerVolumeByName("t1"));

            scene.Update(Frame);
            List<QuadTreeItem<Entity>> found = new List<QuadTreeItem<Entity>>();
            // The query box is 20 m across at the origin, larger than the map, so it should find
            // everything: six collision tiles, one per bottom-row cell, plus the sign and the
            // zone.
            scene.PhysicsManager.QueryAABB(new AABB(Vector2.Zero, 20f, 20f), ref found);
            Assert.Equal(6, found.Count(item => item.Entity is CollisionTile));
            Assert.Contains(found, item => item.Entity is Signpost);
            Assert.Contains(found, item => item.Entity is ZoneVolume);

            Assert.Throws<KeyNotFoundException>(() => NewGameOn(TinyMap(false)));
        }

        [Fact]
        public void PlayerFallsOntoCollisionTilesAndJumps()
        {
            Scene scene = NewGameOn(TinyMap(true));
            DLCManager.Instance.SetPackState("movement", DLCPackStateEnum.Purchased);
            PhysicsObject body = scene.Player.GetPhysicsObject();
            scene.Player.Teleport(new Vector2(1.25f, 0.5f));

            // 120 frames at 1/60 s give two seconds to fall from the spawn and settle.
            for (int i = 0; i < 120; i++)
            {
                scene.Update(Frame);
            }
            // Through the trigger volume, which is not solid, onto the tiles: centre 0.5 m above them.
            Assert.True(body.IsOnGround);
            Assert.Equal(1.75f, body.Position.Y, 3);
            Assert.Equal(0f, body.Velocity.Y);
            // The zone volume saw him come wholly inside.
            Assert.Equal("z1", scene.CurrentZone.Name);

            float highest = body.Position.Y;
            for (int i = 0; i < 150; i++)
            {
                // Jump is held for the first 40 of 150 frames. Y grows downward, so the lowest Y
                // is the top of the jump; the rise must be 2 to 4 m before he lands back at 1.75.
                scene.Player.PlayerInput = new PlayerInput { Jump = i < 40 };
                scene.Update(Frame);
                highest = Math.Min(highest, body.Position.Y);
            }
            Assert.InRange(1.75f - highest, 2f, 4f);
            Assert.True(body.IsOnGround);
            Assert.Equal(1.75f, body.Position.Y, 3);
        }
    }

    /// <summary>
    /// The physics rules alone, on plain bodies.
    /// </summary>
    public class PhysicsManagerTests
    {
        private class Block : Entity, IPhysical
        {
            /// <summary>
            /// Each block counts its collisions. The callback's return value decides whether it
            /// blocks: false lets bodies pass through, as the volume does.
            /// </summary>
            public readonly PhysicsObject Body;
            public int Contacts;

            public Block(Vector2 position, Vector2 size, bool solid)
            {
                Body = new PhysicsObject(this) { Position = position, Size = size };
                Body.OnCollision += (self, other) => { Contacts++; return solid; };
            }

            public PhysicsObject GetPhysicsObject()
            {
                return Body;
            }
        }

        [Fact]
        public void BodiesStopAtFloorsAndWallsButPassThroughVolumes()
        {
            PhysicsManager physics = new PhysicsManager(12, 8, 0.5f);
            // Ten 0.5 m floor tiles have centres at y = 3, so their tops are at 2.75. An extra
            // tile at (3, 2.5) stands on the floor as a wall.
            for (int x = 0; x < 10; x++)
            {
                physics.AddCollisionTile(new CollisionTile(new AABB(new Vector2(x * 0.5f, 3f), 0.5f, 0.5f)));
            }
            physics.AddCollisionTile(new CollisionTile(new AABB(new Vector2(3f, 2.5f), 0.5f, 0.5f)));
            // The runner is 0.5 m wide and 1 m tall. Resting on the 2.75 floor top, its centre is
            // at 2.75 − 0.5 = 2.25, as asserted below.
            Block runner = new Block(new Vector2(1f, -20f), new Vector2(0.5f, 1f), true);
            Block volume = new Block(new Vector2(1f, 1.5f), new Vector2(1f, 0.5f), false);
            // The volume is static, so only the runner moves.
            volume.Body.IsStatic = true;
            physics.AddToWorld(runner);
            physics.AddToWorld(volume);

            // One long step: a 22 m fall through the volume, stopped by the floor, not through it.
            physics.Step(3f);
            Assert.True(runner.Body.IsOnGround);
            Assert.Equal(new Vector2(1f, 2.25f), runner.Body.Position);
            Assert.True(volume.Contacts > 0);

            for (int i = 0; i < 60; i++)
            {
                // The push to the right is added before every step. The wall tile's left face is
                // at 3 − 0.25 = 2.75, so the runner's centre stops at 2.75 − 0.25 = 2.5.
                runner.Body.Acceleration += new Vector2(45f, 0f);
                physics.Step(1f / 60f);
            }
            // Flush against the tile on his right, which the wall direction points away from.
            Assert.Equal(2.5f, runner.Body.Position.X, 3);
            Assert.True(runner.Body.IsOnWall);
            Assert.Equal(-1f, runner.Body.LastTouchedWallDirection);
        }
    }
}
