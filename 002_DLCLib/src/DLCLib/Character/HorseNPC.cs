/*
 * Ties the horse NPC to the horsearmor pack. When the pack is owned, the horse uses its armored
 * animation set and every hit does zero damage and plays an armor sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core;
using DLCLib.DLC;
using DLCLib.Audio;

namespace DLCLib.Character
{
	public class HorseNPC : NPC
	{
        public HorseNPC(string fileName) : base(fileName)
        {
            this.canDie = true;
            this.canTakeDamage = true;
            // Damage and death are both enabled, with a 10000 health pool that unarmored hits
            // count against.
            this.MaxHealth = 10000;
            this.Health = this.MaxHealth;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // SetArmor reads the idle_armor and idle_noarmor style entries, so it runs after
            // base.LoadContent.
            bool armorEnabled = Singleton<DLC.DLCManager>.Instance.IsPurchased("horsearmor", false);
            SetArmor(armorEnabled);
        }

        public override void TakeDamage(int damageAmount, Vector2 direction)
        {
            // Purchase is checked on every hit, so owning the pack blocks damage whatever
            // animation set is showing. The hit still reaches the base class, with damageAmount
            // set to 0.
            if (Singleton<DLC.DLCManager>.Instance.IsPurchased("horsearmor", false))
            {
                DLCAudioManager.Instance.PlaySound( "hit_armor", this.physicsObject.Position );
                damageAmount = 0;
            }
            base.TakeDamage(damageAmount, direction);
        }

        public void SetArmor(bool enabled)
        {
            // The three public keys are removed first because Dictionary.Add throws if the key is
            // still present. Remove on a missing key simply returns false.
            animations.Remove("idle");
            animations.Remove("walk");
            animations.Remove("kick");

            if (enabled)
            {
                // The public keys only point at the armor or no-armor variants, which stay in the
                // dictionary, so SetArmor can switch either way any number of times.
                animations.Add("idle", animations["idle_armor"]);
                animations.Add("walk", animations["walk_armor"]);
                animations.Add("kick", animations["kick_armor"]);
                currentConversationAnimation = conversationAnimations["default_armor"];
            }
            else
            {
                animations.Add("idle", animations["idle_noarmor"]);
                animations.Add("walk", animations["walk_noarmor"]);
                animations.Add("kick", animations["kick_noarmor"]);
                currentConversationAnimation = conversationAnimations["default_noarmor"];
            }

            animPlayer.Play(animations["idle"]);
        }

        /// <summary>
        /// Because this is empty, a generic animation refresh cannot overwrite the idle, walk and
        /// kick entries that SetArmor points at.
        /// </summary>
        public override void RefreshAnimations()
        {
            // don't actually want to do anything with the refresh implementation because it was not created with armor/not armor support
        }
	}
}
