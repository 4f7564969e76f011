/*
 * A thrown projectile prop whose one instance is reused. Respawn puts it into the scene with an
 * owner, velocity, spin and a random sprite; it then falls under slow gravity with no friction.
 * Hitting a tile or destructible prop plays a hit sound and a puff; hitting a living player deals
 * 1 damage with knockback along its flight direction. It leaves the scene on such a hit or after
 * more than 5 seconds alive. LoadContent must run before Respawn, because Respawn writes into
 * defaultAnimation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using DLCLib.Physics;
using DLCLib.World;

 
using DLCLib.Audio;
 

using DLCLib.Render;

using Core;

namespace DLCLib.World.Props
{
    public class AttackProp : Prop
    {
        #region Static Props

        /// <summary>
        /// A half-metre square, shared by every instance.
        /// </summary>
        protected static Vector2 SIZE = new Vector2(0.5f);

        #endregion

        #region Protected Fields

        protected Animation defaultAnimation;

        protected bool isAlive;

        protected float aliveTimer;

        protected Entity owner;

        protected float rotationSpeed;

        #endregion

        #region Properties

        public bool IsAlive
        {
            get
            {
                return isAlive;
            }
        }

        public float AliveTimer
        {
            get
            {
                return aliveTimer;
            }
        }

        #endregion

        #region Constructors

        public AttackProp()
            : this(Vector2.Zero)
        {
            
        }

        public AttackProp(Vector2 position)
            : base(position, SIZE)
        {
            // Moving and affected by gravity in slow mode.
            physicsObject.IsStatic = false;
            physicsObject.IgnoreGravity = false;
            physicsObject.UseSlowGravity = true;

            // Both frictions are zeroed in place of the manager defaults that PhysicsObject sets.
            physicsObject.AirFriction = 0;
            physicsObject.GroundFriction = 0;

            // The prop starts dead and outside the scene until Respawn.
            isAlive = false;
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// The owner is kept so the prop's own thrower is skipped in collisions and credited with
        /// the damage.
        /// </summary>
        public void Respawn(Entity owner, Vector2 position, Vector2 velocity, float rotationSpeed, System.Random rand)
        {
            this.owner = owner;
            this.rotationSpeed = rotationSpeed;
            physicsObject.Position = position;
            physicsObject.Velocity = velocity;
            physicsObject.Acceleration = Vector2.Zero;

            SceneManager.Instance.CurrentScene.AddToScene(this);

            // This overwrites frame 0 of the single-frame animation in place, so the sprite
            // changes without a new Animation.
            defaultAnimation.SourceRectangles[0] = GetSourceRectangle(rand);

            isAlive = true;
            // The 5-second lifetime counts from this respawn.
            aliveTimer = 0f;
        }

        public override void LoadContent()
        {
            //Load the textures for the entity.
            SpriteSheetRuntime.SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;
            // The hat frame is only the starting sprite; each Respawn replaces it.
            defaultAnimation = new Animation(spriteSheet.Texture,
                                      new System.Collections.Generic.List<Rectangle>
                                      {
                                          spriteSheet.SourceRectangle("attack_prop_hat_0")
                                      },
                                      1f);

            animPlayer.Play(defaultAnimation);
        }

        protected Rectangle GetSourceRectangle(System.Random rand)
        {
           SpriteSheetRuntime.SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;
            // Four equal bands: 0.1 gives hat, 0.3 football, 0.6 party, and 0.75 or more pirate.
            double rnd = rand.NextDouble();

            if (rnd < 0.25)
            {
                return spriteSheet.SourceRectangle("attack_prop_hat_0");
            }
            else if (rnd < 0.5)
            {
                return spriteSheet.SourceRectangle("attack_prop_football_0");
            }
            else if (rnd < 0.75)
            {
                return spriteSheet.SourceRectangle("attack_prop_party_0");
            }
            else
            {
                return spriteSheet.SourceRectangle("attack_prop_pirate_0");
            }
        }

        override public bool OnCollision(PhysicsObject objA, PhysicsObject objB)
        {
            // Contacts are ignored while dead and when touching the owner.
            if (isAlive && objB.Entity != owner)
            {
                bool hitSomething = false;
                bool isBasicCollision = false;

                // Tiles and destructible props are basic hits that get the sound and puff. A
                // living player is a hit without them. Any other entity is ignored, and the prop
                // keeps flying.
                if (objB.Entity is CollisionTile
                    || objB.Entity as DestructibleProp != null)
                {
                    hitSomething = true;
                    isBasicCollision = true;
                }

                else if (objB.Entity is Player)
                {
                    Player player = (Player)objB.Entity;

                    if (player.IsAlive)
                    {
                        hitSomething = true;

                        // The knockback is the unit velocity: (3, 4) becomes (0.6, 0.8).
                        Vector2 kb = physicsObject.Velocity;
                        kb.Normalize();

                        player.TakeDamage(owner, 1, kb);
                    }
                }

                if (hitSomething)
                {
                    if (isBasicCollision)
                    {
                        DLCAudioManager.Instance.PlaySound("bullet_hit_wall", physicsObject.Position);

                        SceneManager.Instance.CurrentScene.EffectsManager.AddWalkPuff(physicsObject.Position, Vector2.Zero, 4f * Units.MetersPerPixel);
                    }

                    Die();
                }
            }

            // Returns false in every case, whether or not something was hit.
            return false;
        }

        private void Die()
        {
            isAlive = false;

            // Leaving the scene lets the same instance be respawned later.
            SceneManager.Instance.CurrentScene.RemoveFromScene(this);
        }

        override public void PrePhysicsUpdate(float dt)
        {
            // The spin builds up as rotationSpeed per second, in the radians that SpriteBatch
            // takes for rotation.
            animPlayer.Rotation += rotationSpeed * dt;

            base.PrePhysicsUpdate(dt);
        }

        override public void PostPhysicsUpdate(float dt)
        {
            // The base update runs first, so the lifetime counts time after each physics step.
            base.PostPhysicsUpdate(dt);

            if (isAlive)
            {
                aliveTimer += dt;

                // Expiry needs more than 5 s: at dt 1/60 this takes about 301 updates.
                if (aliveTimer > 5f)
                {
                    System.Console.WriteLine("Attack prop expired!");

                    Die();
                }
            }
        }

        #endregion
    }
}
