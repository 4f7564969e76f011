/*
 * A guard character that cannot take damage, sized 0.5 by 1.0. On each activation it picks its
 * conversation: "cannotpass" until the current scene's EventList contains
 * ConversationManager.IMPORTANT_PACK_ACTIVATED_STR, and "sorry" once it does. It then runs the
 * base activation.
 */
using System;
using System.Linq;
using Core;
using DLCLib.Conversation;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using DLCLib.Audio;

namespace DLCLib.Character
{
    public class TownGuardNPC : NPC
    {
        public TownGuardNPC(string fileName)
            : base(fileName)
        {
            size = new Vector2(0.5f, 1.0f);
            canTakeDamage = false;
        }

        public override bool Activate()
        {
            if (!SceneManager.Instance.CurrentScene.EventList.Contains(ConversationManager.IMPORTANT_PACK_ACTIVATED_STR))
            {
                SetCurrentConversation("cannotpass");
            }
            else
            {
                SetCurrentConversation("sorry");
            }

            return base.Activate();
        }
    }
}
