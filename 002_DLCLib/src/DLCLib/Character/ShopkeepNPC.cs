using System;
using Microsoft.Xna.Framework;
using Core;
using DLCLib;
using DLCLib.Conversation;
using Core.Render;
using DLCLib.Input;
using DLCLib.Physics;

namespace DLCLib.Character
{
    /// <summary>
    /// Provides a shopkeeper NPC with a large health pool that the player can talk to.
    /// </summary>
    public class ShopkeepNPC : NPC
    {
        /// <summary>
        /// Creates a new instance of NPC, loading the specified file for its data
        /// </summary>
        public ShopkeepNPC(string fileName) : base(fileName) {
            // The large health pool makes the shopkeeper hard to kill, but he can still take
            // damage and die.
            canDie = true;
            canTakeDamage = true;

            MaxHealth = 10000;
            Health = MaxHealth;
        }

        /// <summary>
        /// What to do when activated by the player
        /// </summary>
        public override bool Activate() {

            // Once dead, the "dead" conversation replaces whatever conversation was current.
            if (!IsAlive) {
                currentConversation = GetConversation("dead");
            }

            if (currentConversation != null) {
                SceneManager.Instance.CurrentScene.ConversationManager.StartConversation(currentConversation);

                // The player's physics dynamics are reset when the talk starts.
                SceneManager.Instance.CurrentScene.Player.GetPhysicsObject().ResetDynamics();
            } else {
                Console.Out.WriteLine("No conversation found!");
            }

            // Activation reports true even when no conversation was found.
            return (true);
        }

        public override bool OnCollision(PhysicsObject objA, PhysicsObject objB) {
            if (objB.Entity is Player) {
                // The talk callout is placed one body height off the NPC's position in Y.
                Vector2 calloutPosition = objA.Position - new Vector2(0.0f, objA.Size.Y);
                SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(calloutPosition, Microsoft.Xna.Framework.Input.Buttons.X, InputAction.Action, "Talk");
            }

            return (base.OnCollision(objA, objB));
        }
    }
}
