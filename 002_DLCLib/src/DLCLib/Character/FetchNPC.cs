/*
 * Picks the fetch-quest giver's conversation from the scene's event list and its own started flag,
 * then activates it like any other NPC.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core;
using DLCLib.HUD;
using DLCLib.Input;
using DLCLib.NIS;
using DLCLib.Conversation;
using DLCDataTypes;
using DLCLib.Audio;
using DLCLib.DLC;
using DLCLib.Scripts.LFOD;

namespace DLCLib.Character
{
	public class FetchNPC : NPC
	{
        /// <summary>
        /// ConversationManager.FetchQuestStart sets this. It lives on this object, not in the
        /// scene's event list.
        /// </summary>
        public bool FetchQuestStarted = false;
        public static readonly string FETCH_COLLECTED_STR = "fetch_collected";

        public FetchNPC(string fileName) : base(fileName)
		{
		}

        public override bool Activate()
        {
            // The checks go from the latest quest stage to the earliest. A scene that holds both
            // fetch_complete and fetch_collected therefore gets fetchquestcomplete, and default is
            // used only when no stage applies.
            if (Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains( ConversationManager.FETCH_QUEST_COMPLETE_STR ))
            {
                SetCurrentConversation( "fetchquestcomplete" );
            }
            else if (Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains( FetchNPC.FETCH_COLLECTED_STR ))
            {
                SetCurrentConversation( "fetchquestturnin" );
            }
            else if (this.FetchQuestStarted)
            {
                SetCurrentConversation( "fetchquestongoing" );
            }
            else if (Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains( ConversationManager.FETCH_QUEST_ACTIVATED_STR ))
            {
                SetCurrentConversation( "fetchqueststart" );
            }
            else
            {
                SetCurrentConversation( "default" );
            }

            // The conversation is selected before the base activation runs.
            return base.Activate();
        }
	}
}
