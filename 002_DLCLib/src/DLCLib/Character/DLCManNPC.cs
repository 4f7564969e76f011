/*
 * Each activation of this NPC sets the next of six scripted conversations in order. From the
 * seventh activation on, it grants the DLC man awardment and uses the default conversation, then
 * hands off to the base activation.
 */
using Microsoft.Xna.Framework;
using Awardments;

namespace DLCLib.Character
{
	public class DLCManNPC : NPC
	{
		protected int currentConv = 1;

		public DLCManNPC( string fileName ) : base( fileName )
		{
		}

		public override void LoadContent()
		{
			base.LoadContent();
		}

		public override bool Activate()
		{
			switch (currentConv)
			{
				case 1:
					SetCurrentConversation("conv1");
					currentConv++;
					break;
				case 2:
					SetCurrentConversation("conv2");
					currentConv++;
					break;
				case 3:
					SetCurrentConversation("conv3");
					currentConv++;
					break;
				case 4:
					SetCurrentConversation("conv4");
					currentConv++;
					break;
				case 5:
					SetCurrentConversation("conv5");
					currentConv++;
					break;
				case 6:
					SetCurrentConversation("joke6");
					currentConv++;
					break;
				// currentConv stops advancing at 7, so every later activation lands here and calls
				// the awardment again.
				default:
					AwardmentUtil.AwardDLCManAwardment();
					SetCurrentConversation("default");
					break;
			}
			return base.Activate();
		}
	}
}
