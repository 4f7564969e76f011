using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core;
using DLCLib.DLC;
using DLCLib.Scripts.LFOD;

namespace DLCLib.Character
{
	public class MiddleAgedManNPC : NPC
	{
        public MiddleAgedManNPC(string fileName) : base(fileName) 
		{

		}

        /// <summary>
        /// Checks go in quest order: pack unlocked, then bought, then sword held, then the shepherd
        /// event. A later conversation is reached only when every earlier condition holds.
        /// </summary>
        public override bool Activate()
        {
            // Released RC of Colored Text contains this conversation, but have to make sure people are not going to happen
            // to see this before the zone that unlocks Colored Text.
            if (!Singleton<DLCManager>.Instance.IsUnlocked( "coloredtext" ) )
            {
                SetCurrentConversation( "spawncoloredtextpack" );
            }
            else if (!Singleton<DLCManager>.Instance.IsPurchased( "coloredtext", false ))
            {
                SetCurrentConversation( "buycoloredtextpack" ); // this drops during the Colored Text DLC level
            }
            else
            {
                if (!Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasSword)
                {
                    SetCurrentConversation( "warnshepherd" );
                }
                else if (!Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains( ShepherdEncounter.SHEPHERD_ENCOUNTER_COMPLETE_STR ))
                {
                    SetCurrentConversation( "findandkillshepherd" );
                }
                else
                {
                    SetCurrentConversation( "aftershpeherddead" );
                }
            }

            // The conversation is chosen before base.Activate runs.
            return base.Activate();
        }
	}
}
