/*
 * Shows a label and a value text, stacked vertically or placed side by side with a SPACING gap
 * between them. Each text is left-aligned in its own fixed-size box and coloured from ColorUtil.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
	public class HUDTextField : HUDStackContainer
	{
		protected static int SPACING = 10;

		protected HUDText labelText;
		protected HUDText fieldText;

		public HUDText LabelText
		{
			get { return labelText; }
		}

		public HUDText FieldText
		{
			get { return fieldText; }
		}

		/// <summary>
		/// The size is computed before the texts exist. Stacked, it takes the larger width and the
		/// summed heights plus spacing; side by side, the reverse. For example, a 100x20 label and
		/// a 60x30 field give 100x60 stacked or 170x30 side by side.
		/// </summary>
		public HUDTextField( SpriteFont font, Vector2 labelSize, string labelTextStr, Vector2 fieldSize, string fieldTextStr, bool vertical )
			: base( vertical ? new Vector2(Math.Max(labelSize.X, fieldSize.X), labelSize.Y + fieldSize.Y + SPACING) : new Vector2(labelSize.X + fieldSize.X + SPACING, Math.Max(labelSize.Y, fieldSize.Y)), vertical )
		{
			labelText = new HUDText( font, labelSize );
			labelText.TextAlignment = HUDText.TextAlignmentEnum.Left;
			labelText.Tint = DLCLib.HUD.ColorUtil.LabelTextColor;
			labelText.HasTextDropShadow = true;
			labelText.TextDropShadowColor = DLCLib.HUD.ColorUtil.LabelTextDropShadowColor;
			labelText.Append( labelTextStr );

			fieldText = new HUDText( font, fieldSize );
			fieldText.TextAlignment = HUDText.TextAlignmentEnum.Left;
			fieldText.Tint = DLCLib.HUD.ColorUtil.FieldTextColor;
			fieldText.HasTextDropShadow = true;
			fieldText.TextDropShadowColor = DLCLib.HUD.ColorUtil.FieldTextDropShadowColor;
			fieldText.Append( fieldTextStr );

			AddElement( labelText, new AlignmentConstraints() { AlignmentType = Alignment.Center } );
			// SPACING is applied only along the stacking direction, matching the gap reserved in
			// the size above.
			AddElement( fieldText, new AlignmentConstraints() { AlignmentType = Alignment.Center,
																HorizontalPad = (vertical) ? 0 : SPACING,
																VerticalPad = (vertical) ? SPACING : 0 } );
		}
	}
}
