/*
 * Keeps per-map lists of positions for collected pickups, killed mobs and destroyed props, plus a
 * day flag and a checkpoint position. The Record methods add to these lists as things happen. The
 * lists start empty and IsDay starts true.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

using DLCLib.World.Props;
using DLCLib.Character;
using Awardments;

namespace DLCLib.World
{
    /// <summary>
    /// Manages positions of items that are picked up, monsters that are killed, etc.
    ///   Purpose is to avoid re-adding these props every time we return to the scene.
    /// </summary>
    public class MapState
    {
        public List<Vector2> CollectedPickupPositions { get; set; }
        public List<Vector2> KilledMobPositions { get; set; }
        public List<Vector2> DestructiblePositions { get; set; }
        public bool IsDay { get; set; }
        public Vector2 CheckpointPosition { get; set; }

        public MapState()
        {
            CollectedPickupPositions = new List<Vector2>();
            KilledMobPositions = new List<Vector2>();
            DestructiblePositions = new List<Vector2>();
            IsDay = true;
        }

        /// <summary>
        /// Unlike the other two Record methods, this one does not check for duplicates. It runs
        /// both coin awardment checks after each pickup is stored.
        /// </summary>
        public void RecordPickup(Collectible pickup)
        {
            Vector2 pos = pickup.GetPhysicsObject().Position;
            CollectedPickupPositions.Add(pos);

            AwardmentUtil.CheckCoinCollectorAwardment();
            AwardmentUtil.CheckAllCoinsAwardment();
        }

        public void RecordMobDeath(Mob mob)
        {
            // Keyed by the mob's spawn position, not where it died. Contains compares vectors
            // exactly.
            Vector2 pos = mob.GetSpawnPosition();
            if (!KilledMobPositions.Contains(pos))
            {
                KilledMobPositions.Add(pos);
            }
        }

        public void RecordDestructible(DestructibleProp destructible)
        {
            Vector2 pos = destructible.GetPhysicsObject().Position;
            if (!DestructiblePositions.Contains(pos))
            {
                DestructiblePositions.Add(pos);
            }
        }
    }
}
