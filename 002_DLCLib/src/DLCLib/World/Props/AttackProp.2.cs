/*
 * Runs a thrown, spinning projectile that can be reused. Respawn puts it into the scene with an
 * owner and a motion and picks a random look. OnCollision and a 5 second lifetime both end it
 * through Die, which takes it back out of the scene. LoadContent must run before the first
 * Respawn, because Respawn writes into the animation that LoadContent creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DLCLib.Physics;
using DLCLib.Render;

namespace DLCLib.World.Props
{
    public class AttackProp : Prop
    {
        protected static Vector2 SIZE = new Vector2(0.5f, 0.5f);
        protected Animation defaultAnimation;
        protected bool isAlive;
        protected float aliveTimer;
        protected Entity owner;
        protected float rotationSpeed;

        public bool IsAlive { get { return isAlive; } }
        public float AliveTimer { get { return aliveTimer; } }

        public AttackProp() : this(Vector2.Zero) { }

        /// <summary>
        /// The prop is dynamic, uses slow gravity and has no air or ground friction, so it flies in
        /// a soft arc. It starts dead until Respawn is called.
        /// </summary>
        public AttackProp(Vector2 position) : base(position, SIZE)
        {
            physicsObject.IsStatic = false;
            physicsObject.IgnoreGravity = false;
            physicsObject.UseSlowGravity = true;

            physicsObject.AirFriction = 0f;
            physicsObject.GroundFriction = 0f;

            isAlive = false;
        }

        public void Respawn(Entity owner, Vector2 position, Vector2 velocity, float rotationSpeed, Random rand)
        {
            this.owner = owner;
            this.rotationSpeed = rotationSpeed;

            physicsObject.Position = position;
            physicsObject.Velocity = velocity;
            physicsObject.Acceleration = Vector2.Zero;

            // The prop is added to the scene on each respawn, and Die removes it again.
            SceneManager.Instance.CurrentScene.AddToScene(this);

            // The one frame of the shared animation is overwritten, so the new look shows without
            // replaying the animation.
            defaultAnimation.SourceRectangles[0] = GetSourceRectangle(rand);
            isAlive = true;
            aliveTimer = 0f;
        }

        public override void LoadContent()
        {
            SpriteSheetRuntime.SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;
            defaultAnimation = new Animation(spriteSheet.Texture, new List<Rectangle>() {
                                                        spriteSheet.SourceRectangle("attack_prop_hat_0"),
                                                    }, 1f);

            animPlayer.Play(defaultAnimation);
        }

        /// <summary>
        /// Four equal bands of the roll choose the sprite. For example, a roll of 0.6 falls in
        /// [0.5, 0.75) and gives the party sprite.
        /// </summary>
        protected Rectangle GetSourceRectangle(Random rand)
        {
            SpriteSheetRuntime.SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;

            double rngRoll = rand.NextDouble();

            if (rngRoll < 0.25)
                return spriteSheet.SourceRectangle("attack_prop_hat_0");
            else if (rngRoll < 0.5)
                return spriteSheet.SourceRectangle("attack_prop_football_0");
            else if (rngRoll < 0.75)
                return spriteSheet.SourceRectangle("attack_prop_party_0");
            else
                return spriteSheet.SourceRectangle("attack_prop_pirate_0");
        }

        public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
        {
            // A dead prop or a touch with its owner does nothing. The method returns false on
            // every path.
            if (!isAlive)
                return false;

            if (objB.Entity == owner)
                return false;

            bool shouldDie = objB.Entity is CollisionTile || 
                objB.Entity as DestructibleProp != null;

            // isGround records only the tile or destructible-prop case, so a player hit ends the
            // prop without the wall sound or puff.
            bool isGround = shouldDie;

            if (objB.Entity is Player)
            {
                Player player = (Player)objB.Entity;
                if (player.IsAlive)
                {
                    shouldDie = true;

                    // Damage of 1 is pushed along the prop's direction of travel.
                    Vector2 direction = physicsObject.Velocity;
                    direction.Normalize();
                    
                    player.TakeDamage(owner, 1, direction);
                }
            }
            
            if (shouldDie)
            {
                if (isGround)
                {
                    DLCLib.Audio.DLCAudioManager.Instance.PlaySound("bullet_hit_wall", physicsObject.Position);
                    SceneManager.Instance.CurrentScene.EffectsManager.AddWalkPuff(physicsObject.Position, Vector2.Zero, 4f * Units.MetersPerPixel);
                }

                Die();
            }

            return false;
        }

        private void Die()
        {
            isAlive = false;
            SceneManager.Instance.CurrentScene.RemoveFromScene(this);
        }

        public override void PrePhysicsUpdate(float dt)
        {
            // The spin comes from the sprite's rotation at rotationSpeed radians per second. It
            // does not come from the physics body.
            animPlayer.Rotation += rotationSpeed * dt;

            base.PrePhysicsUpdate(dt);
        }

        public override void PostPhysicsUpdate(float dt)
        {
            base.PostPhysicsUpdate(dt);

            if (isAlive)
            {
                aliveTimer += dt;
                // A prop that touches nothing for more than 5 seconds of life is removed.
                if (aliveTimer > 5f)
                {
                    Console.WriteLine("Attack prop expired!");
                    Die();
                }
            }
        }

    }
}
