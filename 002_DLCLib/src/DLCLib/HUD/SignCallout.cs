/*
 * Shows a message in a bordered, drop-shadowed box tied to a point in the world. SetData stores
 * that world position, replaces the text and sizes the text to its measured height, then lays out
 * the container. Update converts the stored position to screen space each frame through the
 * current scene's camera and centres the box on it. Draw hands all rendering to the container.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HUD;
using SpriteSheetRuntime;
using Core;

namespace DLCLib.HUD
{
    public class SignCallout : Callout
    {
        /// <summary>
        /// The container and the text width both use this value, and because the field is static
        /// and mutable, changing it affects every sign callout created afterwards.
        /// </summary>
        public static Vector2 SIZE = new Vector2(450, 175);

        protected SpriteSheet spriteSheet;

        protected HUDStackContainer container;
        protected HUDText text;
        
        public SignCallout(SpriteFont font, SpriteSheet spriteSheet)
        {
            this.spriteSheet = spriteSheet;

            container = new HUDStackContainer(new Vector2(10), false);
            container.BackgroundColor = ColorUtil.SignCalloutBackground;
            container.BorderColor = ColorUtil.SignCalloutBorder;
            container.HasBorder = true;
            container.BorderThickness = 10f;
            container.DropShadowColor = ColorUtil.SignCalloutDropShadow;
            container.HasDropShadow = true;

            text = new HUDText(font, SIZE);
            text.AffectedByCanadian = false;
            text.Tint = ColorUtil.SignCalloutText;
            text.TextDropShadowColor = ColorUtil.SignCalloutTextShadow;
            text.HasTextDropShadow = true;
            text.TextAlignment = HUDText.TextAlignmentEnum.Center;
            
            container.SetSize(SIZE);

            container.AddElement(text, new AlignmentConstraints { AlignmentType = Alignment.Center, HorizontalPad = 5 });
        }

        public void SetData(Vector2 position, string message)
        {
            this.worldSpacePosition = position;

            text.ClearString();
            text.Append(message);

            Vector2 textSize = text.MeasureString();

            // The width stays at SIZE.X so centring in the box does not change with message
            // length, and only the height follows the text: a message measuring 60 high gives a
            // 450×60 text element.
            text.SetSize(new Vector2(SIZE.X, textSize.Y));

            container.Layout();
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            Vector2 onScreenPosition = SceneManager.Instance.CurrentScene.Camera.WorldSpaceToScreenSpace(worldSpacePosition);
            // Subtracting half the container size makes the world point the centre of the box
            // rather than its top-left corner.
            container.SetPosition(onScreenPosition - container.Size / 2f);
            
            container.Layout();
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            container.Draw(gameTime, spriteBatch);
        }
    }
}
