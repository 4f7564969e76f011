using System.Collections.Generic;
using Microsoft.Xna.Framework;
using DLCLib.Physics;

namespace DLCLib.Character
{
    /// <summary>
    /// Keeps up to MaxNumMobs mobs alive at its position, spawning one every SpawnRate seconds
    /// while active. Dead mobs are reused. Spawners start active.
    /// </summary>
    public class MobSpawner<T> : Entity, IPhysical where T : Mob, new()
    {
        protected static Vector2 SIZE = new Vector2(0.5f);

        protected PhysicsObject physicsObject;
        protected List<T> mobs;
        protected bool isActive;
        protected float spawnTimer;

        public float SpawnRate { get; set; }
        public int MaxNumMobs { get; set; }

        public MobSpawner(Vector2 position)
        {
            physicsObject = new PhysicsObject(this);
            physicsObject.Position = position;
            physicsObject.Size = SIZE;
            physicsObject.IsStatic = true;
            // Nothing is stopped by a spawner.
            physicsObject.OnCollision += (objA, objB) => false;

            mobs = new List<T>();
            isActive = true;
        }

        /// <summary>
        /// Creates and loads every mob up front, so spawning never loads content.
        /// </summary>
        public void LoadContent()
        {
            for (int i = 0; i < MaxNumMobs; i++)
            {
                T mob = new T();
                mob.LoadContent();
                mobs.Add(mob);
            }
        }

        /// <summary>
        /// The first mob comes at the next update.
        /// </summary>
        public void Activate()
        {
            isActive = true;
            spawnTimer = 0f;
        }

        public void Deactivate(bool killAll)
        {
            isActive = false;

            if (killAll)
            {
                foreach (T mob in mobs)
                {
                    mob.Die(true);
                }
            }
        }

        public PhysicsObject GetPhysicsObject()
        {
            return physicsObject;
        }

        public override void PrePhysicsUpdate(float dt)
        {
            if (isActive)
            {
                spawnTimer -= dt;
                if (spawnTimer <= 0f)
                {
                    spawnTimer = SpawnRate;

                    T deadMob = mobs.Find(mob => !mob.IsAlive);
                    if (deadMob != null)
                    {
                        deadMob.Respawn(physicsObject.Position);
                    }
                }
            }
        }
    }
}
