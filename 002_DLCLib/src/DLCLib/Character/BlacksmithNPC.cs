/*
 * An NPC that picks one of three conversations from grindstone and sword progress on each
 * activation, then defers to the base activation.
 */
using DLCLib.Physics;
using DLCLib.AI;
using DLCLib.Character;
using Microsoft.Xna.Framework;

namespace DLCLib.Character
{
	public class BlacksmithNPC : NPC
	{
		public BlacksmithNPC(string fileName) : base(fileName)
		{ }

		public override bool Activate()
		{
			// Checked first, so a finished grindstone or owned sword wins even while the
			// grindstone is enabled.
			if (SceneManager.Instance.CurrentScene.Grindstone.IsComplete || SceneManager.Instance.CurrentScene.Player.Inventory.HasSword)
			{
				SetCurrentConversation("default");
			}
			else if (SceneManager.Instance.CurrentScene.Grindstone.IsEnabled)
			{
				SetCurrentConversation("keepgrinding");
			}
			else
			{
				SetCurrentConversation("activategrindstone");
			}

			return base.Activate();
		}
	}
}
