using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using DLCDataTypes;
using DLCLib.AI;
using DLCLib.Render;

namespace DLCLib.Character
{
    /// <summary>
    /// A named character. Its data comes from data/npc/&lt;name&gt; and its conversations from
    /// data/conversations/&lt;name&gt;/; activating it starts the current conversation. It neither
    /// takes damage nor dies from hits unless a subclass allows it.
    /// </summary>
    public class NPC : Mob, IActivatable
    {
        protected NPCData data;
        protected ConversationData currentConversation;
        protected Dictionary<string, Animation> conversationAnimations;
        protected Animation currentConversationAnimation;
        protected bool canDie;
        protected bool canTakeDamage;

        public string Name { get; protected set; }
        public string DisplayName { get { return data.DisplayName; } }
        public ConversationData CurrentConversation { get { return currentConversation; } }
        /// <summary>
        /// The portrait shown beside this NPC's lines.
        /// </summary>
        public Animation ConversationAnimation { get { return currentConversationAnimation; } }

        /// <summary>
        /// The name is both the NPC's key in the NPCManager and the name of its data files.
        /// </summary>
        public NPC(string name)
        {
            Name = name;
            // Moves only when something else moves it.
            controller = new AIController(new EmptyBehavior(this));
        }

        /// <summary>
        /// Starts with the "idle" animation, the "default" portrait and the "default" conversation,
        /// where the data has them.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            data = DLCContentManager.Instance.Load<NPCData>(Path.Combine("data", "npc", Name));
            AnimationUtil.ConstructAnimations(data.ConversationAnimations, out conversationAnimations);
            conversationAnimations.TryGetValue("default", out currentConversationAnimation);
            ConstructAnimations();

            SetCurrentConversation("default");
        }

        protected void ConstructAnimations()
        {
            AnimationUtil.ConstructAnimations(data.Animations, out animations);

            Animation idle;
            if (animations.TryGetValue("idle", out idle))
            {
                animPlayer.Play(idle);
            }
        }

        /// <summary>
        /// Rebuilds the animations from the sprite sheets as they are now.
        /// </summary>
        public virtual void RefreshAnimations()
        {
            ConstructAnimations();
        }

        /// <summary>
        /// Returns null when the campaign has no conversation of that name for this NPC.
        /// </summary>
        public ConversationData GetConversation(string conversationName)
        {
            string assetName = Path.Combine("data", "conversations", Name, conversationName);
            if (DLCContentManager.Instance.HasCampaignAsset(assetName))
            {
                return DLCContentManager.Instance.Load<ConversationData>(assetName);
            }
            return null;
        }

        public void SetCurrentConversation(string conversationName)
        {
            currentConversation = GetConversation(conversationName);
        }

        /// <summary>
        /// Talks only while alive and with a conversation set. The player is stopped where he
        /// stands for the talk.
        /// </summary>
        public virtual bool Activate()
        {
            if (IsAlive && currentConversation != null)
            {
                SceneManager.Instance.CurrentScene.ConversationManager.StartConversation(this);
                SceneManager.Instance.CurrentScene.Player.GetPhysicsObject().ResetDynamics();
                return true;
            }
            return false;
        }

        public void Teleport(Vector2 position)
        {
            physicsObject.Position = position;
            physicsObject.ResetDynamics();
        }

        /// <summary>
        /// A hit that would kill an NPC that cannot die leaves it at 1 health.
        /// </summary>
        public override void TakeDamage(int damageAmount, Vector2 direction)
        {
            if (canTakeDamage)
            {
                if (!canDie)
                {
                    damageAmount = Math.Min(damageAmount, Health - 1);
                }
                base.TakeDamage(damageAmount, direction);
            }
        }
    }
}
