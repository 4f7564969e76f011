/*
 * A HUD container laid out by a stack layout manager, vertically or horizontally.
 * StretchToFitContents resizes it to the maximum bounds that the layout manager reports.
 */
using Microsoft.Xna.Framework;

namespace HUD
{
	public class HUDStackContainer : HUDContainer
	{
		public HUDStackContainer(Vector2 size, bool stackVertically) : base(size, new StackLayoutManager(new Rectangle(0, 0, (int)size.X, (int)size.Y)){StackVertically=stackVertically})
		{
		            
		}

		public void StretchToFitContents()
		{
			this.SetSize(((StackLayoutManager)this.layoutManager).GetMaxBounds());
		}
	}
}
