/*
 * Defines a slow, high-health mob that wanders, takes its animations from a data file, bleeds when
 * hit and only respawns if the "zombie" purchase check passes. The constructor sets fixed stats,
 * and LoadContent must run before updates because it creates the animation set and the AI
 * controller.
 */
using System.Collections.Generic;
using System.IO;
using DLCDataTypes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Audio;
using DLCLib.Render;
using DLCLib.Physics;
using DLCLib.AI;
using DLCLib.DLC;

namespace DLCLib.Character
{
    public class Zombie : Mob
    {
        protected static Vector2 SIZE = new Vector2(1f, 1f);

        /// <summary>
        /// Health starts full at 20000, speed is 5, and the body is a 1x1 box.
        /// </summary>
        public Zombie(Vector2 spawnPosition)
        {
            this.MaxHealth = 20000;
            this.Health = MaxHealth;

            this.size = SIZE;

            this.Speed = 5;
            this.spawnPosition = spawnPosition;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            string path = Path.Combine(new string[] { "data", "animations", "zombie" });
            List<AnimationData> animDataList = DLCContentManager.Instance.Load<List<AnimationData>>(path);

            // The resulting dictionary must contain a "walk" entry, because the dictionary indexer
            // on the next line throws if the key is absent.
            AnimationUtil.ConstructAnimations(animDataList, out animations);

            animPlayer.Play(animations["walk"]);
            // The wander behavior moves for between 0.75 and 4 seconds, then pauses for between
            // 0.5 and 1 second.
            controller = new AI.AIController(new WanderBehavior(this) { MinWanderTime = 0.75f, MaxWanderTime = 4f, MinDelayTime = 0.5f, MaxDelayTime = 1f });
        }

        public override void Respawn(Vector2 position)
        {
            if (DLC.DLCManager.Instance.IsPurchased("zombie", false))
            {
                base.Respawn(position);
            }
        }

        /// <summary>
        /// Only plays two sounds, and only when makeSound is true.
        /// </summary>
        public override void OnDie(bool makeSound)
        {
            if (makeSound)
            {
                DLCAudioManager.Instance.PlaySound("zombie_die", this.physicsObject.Position);
                DLCAudioManager.Instance.PlaySound("npc_die", this.physicsObject.Position);
            }
        }

        public override void TakeDamage(int damageAmount, Vector2 direction)
        {
            base.TakeDamage(damageAmount, direction);

            // Blood is added only if the hit did not kill. Its velocity keeps the hit's X and
            // pushes slightly up, so direction (1,0) gives (8,-1.6).
            if (IsAlive)
            {
                SceneManager.Instance.CurrentScene.EffectsManager.AddBlood(
                    this.physicsObject.Position,
                    new Vector2(direction.X, -0.2f) * 8f,
                    Units.MetersPerPixel);
            }

        }
    }
}
