/*
 * A hazard prop that deals damage equal to the toucher's maximum health to any player or mob that
 * touches it. LoadContent plays a single-frame spike sprite and rotates it to match Direction.
 * Draw and DrawShadow place it at the bottom centre of the physics box with a small fixed offset.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib;
using Core;
using Core.Render;
using DLCLib.Render;
using DLCLib.Character;

/// <summary>
/// Environmental hazard that damages Player where he touches it.
/// </summary>
namespace DLCLib.World.Props
{
    public class Spike : Prop
    {
        public enum DirectionEnum
        {
            Up,
            Down,
            Left,
            Right
        };

        protected static Vector2 SIZE = new Vector2(0.35f);
        protected Animation defaultAnimation;

        public DirectionEnum Direction;

        public Spike(Vector2 position, DirectionEnum direction)
            : base(position, SIZE)
        {
            Direction = direction;
        }

        public override void LoadContent()
        {
            SpriteSheetRuntime.SpriteSheet ss = SceneManager.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet;
            defaultAnimation = new Animation(ss.Texture, new List<Rectangle>()
            {
                ss.SourceRectangle("spike_0"),
            }, 1f);

            animPlayer.Play(defaultAnimation);

            // Up has no case, so the rotation is left unchanged. Left and Right are quarter turns
            // in opposite directions, and Down is a half turn.
            switch (this.Direction)
            {
                case DirectionEnum.Left:
                    animPlayer.Rotation = -(float)Math.PI / 2f;
                    break;

                case DirectionEnum.Right:
                    animPlayer.Rotation = (float)Math.PI / 2f;
                    break;

                case DirectionEnum.Down:
                    animPlayer.Rotation = (float)Math.PI;
                    break;
            }
        }

        public override bool OnCollision(Physics.PhysicsObject objA, Physics.PhysicsObject objB)
        {
            // The knockback direction comes from where the toucher is relative to the spike. X is
            // 0.5 when objB has the smaller X and -0.5 otherwise, and Y is 1 when objB has the
            // larger Y and -1 otherwise.
            Vector2 damageDirection = new Vector2(objB.Position.X < objA.Position.X ? .5f : -.5f, objB.Position.Y > objA.Position.Y ? 1 : -1);
            if (objB.Entity is Player)
            {
                Player player = ((Player)objB.Entity);
                // Only a living player is damaged, and the amount equals its MaxHealth.
                if(player.IsAlive)
                   player.TakeDamage(this, player.MaxHealth, damageDirection);
            }
            else if (objB.Entity is Mob)
            {
                Mob mob = (Mob)objB.Entity;
                mob.TakeDamage(mob.MaxHealth, damageDirection);
            }
            
            return base.OnCollision(objA, objB);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The offset is (0, 0.5 - 0.35) / 2 = (0, 0.075), added to the box's bottom centre.
            // DrawShadow uses the same value so the sprite and its shadow line up.
            Vector2 shadow = new Vector2(0, 0.5f) - new Vector2(0, SIZE.X);
            shadow /= 2f;
            animPlayer.Draw(gameTime, spriteBatch, this.physicsObject.AABB.BottomCenter + shadow, this.Tint);
        }

        public override void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Vector2 shadow = new Vector2(0, 0.5f) - new Vector2(0, SIZE.X);
            shadow /= 2f;
            animPlayer.DrawShadow(gameTime, spriteBatch, this.physicsObject.AABB.BottomCenter+shadow);
        }
    }
}
