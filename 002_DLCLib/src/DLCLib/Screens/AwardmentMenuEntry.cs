using Awardments;
using AwardmentDataTypes;
using DLCLib.HUD;
using HUD;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;

namespace DLCLib.Screens
{
    /// <summary>
    /// One awardment's icon in the awardment screen's grid; the entry's frame shows the selection.
    /// </summary>
    public class AwardmentMenuEntry : DLCMenuEntry
    {
        protected static Vector2 ICON_SIZE = new Vector2(96);

        protected HUDIcon icon;

        public Awardment Awardment { get; protected set; }

        public AwardmentMenuEntry(Awardment awardment, SpriteSheet spriteSheet, int menuOrderIndex)
            : base(ICON_SIZE + new Vector2(12), menuOrderIndex)
        {
            Awardment = awardment;

            icon = new HUDIcon(ICON_SIZE);
            icon.Texture = spriteSheet.Texture;
            FormatAwardmentIcon(awardment, spriteSheet, ref icon);
            AddElement(icon, new AlignmentConstraints() { AlignmentType = Alignment.Center });
        }

        /// <summary>
        /// Awarded awardments show in full colour, locked ones dimmed and hidden ones as a black
        /// shape.
        /// </summary>
        public static void FormatAwardmentIcon(Awardment awardment, SpriteSheet spriteSheet, ref HUDIcon icon)
        {
            icon.SourceRectangle = spriteSheet.SourceRectangle(awardment.Data.TextureName);
            switch (awardment.State)
            {
                case AwardmentState.Awarded:
                    icon.Tint = ColorUtil.AwardmentAwardedTint;
                    break;
                case AwardmentState.Locked:
                    icon.Tint = new Color(80, 80, 80);
                    break;
                default:
                    icon.Tint = Color.Black;
                    break;
            }
        }
    }
}
