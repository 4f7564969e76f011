using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.AI;
using DLCLib.Audio;
using DLCLib.Physics;
using DLCLib.Render;

namespace DLCLib.Character
{
    /// <summary>
    /// A creature of the world: it moves as its controller decides, takes damage and dies. A dead
    /// mob stays in the scene, unseen and inert, until Respawn brings it back.
    /// </summary>
    public abstract class Mob : Entity, IPhysical, IRenderable, IShadowCaster
    {
        protected PhysicsObject physicsObject;
        protected Vector2 size;
        protected Vector2 spawnPosition;
        protected Dictionary<string, Animation> animations;
        protected AnimationPlayer animPlayer;
        protected AIController controller;
        protected bool isAlive;

        public int MaxHealth { get; set; }
        public int Health { get; set; }
        /// <summary>
        /// Acceleration added while the controller walks the mob.
        /// </summary>
        public float Speed { get; set; }
        public bool IsAlive { get { return isAlive; } }
        public bool FacingRight { get; set; }

        public Mob()
        {
            physicsObject = new PhysicsObject(this);
            physicsObject.OnCollision += OnCollision;
            animPlayer = new AnimationPlayer(Units.MetersPerPixelVector);

            size = Vector2.One;
            MaxHealth = 1;
            Health = MaxHealth;
        }

        /// <summary>
        /// Subclasses set size in their constructors; it is applied here.
        /// </summary>
        public virtual void LoadContent()
        {
            physicsObject.Size = size;
        }

        /// <summary>
        /// Brings the mob back to full health at the position, which becomes its spawn position,
        /// and adds it to the scene.
        /// </summary>
        public virtual void Respawn(Vector2 position)
        {
            spawnPosition = position;
            physicsObject.Position = position;
            physicsObject.ResetDynamics();
            Health = MaxHealth;
            isAlive = true;

            SceneManager.Instance.CurrentScene.AddToScene(this);
        }

        public Vector2 GetSpawnPosition()
        {
            return spawnPosition;
        }

        public PhysicsObject GetPhysicsObject()
        {
            return physicsObject;
        }

        public virtual void TakeDamage(int damageAmount, Vector2 direction)
        {
            // A dead mob ignores every hit.
            if (isAlive)
            {
                DLCAudioManager.Instance.PlaySound("hit_mob", physicsObject.Position);
                Health = Math.Max(Health - damageAmount, 0);
                physicsObject.Velocity += direction * 15f;

                if (Health <= 0)
                {
                    Die(true);
                }
            }
        }

        /// <summary>
        /// Only a living mob dies, and its spawn position is recorded with the map, so a mob
        /// loaded there later starts dead.
        /// </summary>
        public void Die(bool makeSound)
        {
            if (isAlive)
            {
                isAlive = false;
                Health = 0;
                OnDie(makeSound);

                SceneManager.Instance.CurrentScene.RecordMobDeath(this);
            }
        }

        /// <summary>
        /// Without makeSound the death is silent and shows nothing, as when a map reloads a mob
        /// that was killed before.
        /// </summary>
        public virtual void OnDie(bool makeSound)
        {
            if (makeSound)
            {
                DLCAudioManager.Instance.PlaySound("npc_die", physicsObject.Position);
                SceneManager.Instance.CurrentScene.EffectsManager.AddBlood(physicsObject.Position, new Vector2(0f, -0.2f) * 8f, Units.MetersPerPixel);
            }
        }

        protected virtual void PerformAttack()
        {
        }

        public virtual bool OnCollision(PhysicsObject objA, PhysicsObject objB)
        {
            // Only static bodies stop a mob; it walks through the player and other mobs.
            return objB.IsStatic;
        }

        public override void PrePhysicsUpdate(float dt)
        {
            if (isAlive)
            {
                switch (controller.Update(dt))
                {
                    case MobAction.MoveLeft:
                        physicsObject.Acceleration.X -= Speed;
                        break;
                    case MobAction.MoveRight:
                        physicsObject.Acceleration.X += Speed;
                        break;
                    case MobAction.AttackLeft:
                        FacingRight = false;
                        PerformAttack();
                        break;
                    case MobAction.AttackRight:
                        FacingRight = true;
                        PerformAttack();
                        break;
                }
            }
        }

        public override void PostPhysicsUpdate(float dt)
        {
            // As with props, speeds within 0.1 keep the last facing.
            if (physicsObject.Velocity.X > 0.1f)
            {
                FacingRight = true;
            }
            else if (physicsObject.Velocity.X < -0.1f)
            {
                FacingRight = false;
            }
            animPlayer.SpriteEffects = FacingRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            animPlayer.Update(dt);
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isAlive)
            {
                animPlayer.Draw(gameTime, spriteBatch, physicsObject.AABB.BottomCenter, Color.White);
            }
        }

        public virtual void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isAlive)
            {
                animPlayer.DrawShadow(gameTime, spriteBatch, physicsObject.AABB.BottomCenter);
            }
        }
    }
}
