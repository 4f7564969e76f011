/*
 * A one-health mob that only exists during the shepherd encounter. Its animations come from
 * data/animations/zombiesheep, and a wander-and-bite behavior drives it. It bites the player at
 * close range. When it dies with sound, it leaves gibs.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using DLCDataTypes;
using DLCLib.AI;
using DLCLib.Audio;
using DLCLib.Render;
using DLCLib.Scripts.LFOD;

namespace DLCLib.Character.LFOD
{
    /// <summary>
    /// Wanders and bites the player when close. It appears only while the shepherd encounter is
    /// running, from its trigger until the shepherd is defeated.
    /// </summary>
    public class ZombieSheep : Mob
    {
        /// <summary>
        /// Static and shared by every zombie sheep. Mob.LoadContent copies it into the physics
        /// size.
        /// </summary>
        protected static Vector2 SIZE = new Vector2(1f);

        public ZombieSheep()
        {
            MaxHealth = 1;
            Health = MaxHealth;
            size = SIZE;
            // Mob adds this to the horizontal acceleration on each update in which the controller
            // walks the sheep.
            Speed = 5f;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            List<AnimationData> animDataList = DLCContentManager.Instance.Load<List<AnimationData>>(Path.Combine("data", "animations", "zombiesheep"));
            AnimationUtil.ConstructAnimations(animDataList, out animations);
            animPlayer.Play(animations["idle"]);

            // The sheep walks for 0.75 to 2 seconds and idles for 0.25 to 1 second between moves.
            controller = new AIController(new WanderBiteBehavior(this) { MinWanderTime = 0.75f, MaxWanderTime = 2f, MinDelayTime = 0.25f, MaxDelayTime = 1f });
        }

        public override void Respawn(Vector2 position)
        {
            Scene scene = SceneManager.Instance.CurrentScene;
            // Outside the window between trigger and completion, nothing happens. The sheep is not
            // added to the scene, and its alive flag keeps its previous value.
            if (scene.EventList.Contains(ShepherdEncounter.SHEPHERD_ENCOUNTER_TRIGGERED_STR)
                && !scene.EventList.Contains(ShepherdEncounter.SHEPHERD_ENCOUNTER_COMPLETE_STR))
            {
                base.Respawn(position);
                scene.EffectsManager.AddZombieSheepSpawningEffect(position);
            }
        }

        /// <summary>
        /// Bites a living player within one unit for one point of damage.
        /// </summary>
        protected override void PerformAttack()
        {
            Player player = SceneManager.Instance.CurrentScene.Player;
            Vector2 toPlayer = player.Position - physicsObject.Position;
            // Comparing the squared length with 1 checks for a distance under one unit without
            // taking a square root.
            if (player.IsAlive && toPlayer.LengthSquared() < 1f)
            {
                toPlayer.Normalize();
                // The normalized vector points from the sheep to the player, giving the direction
                // of the hit.
                player.TakeDamage(this, 1, toPlayer);
            }
        }

        /// <summary>
        /// Does not call the base method, so the zombie sound and gibs replace Mob's death sound
        /// and blood.
        /// </summary>
        public override void OnDie(bool makeSound)
        {
            if (makeSound)
            {
                DLCAudioManager.Instance.PlaySound("zombie_die", physicsObject.Position);
                SceneManager.Instance.CurrentScene.EffectsManager.AddZombieSheepGibs(physicsObject.Position, Vector2.Zero);
            }
        }
    }
}
