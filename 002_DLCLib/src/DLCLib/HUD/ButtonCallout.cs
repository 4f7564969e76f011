/*
 * Shows a bordered, shadowed box that pairs an input glyph with a message and is anchored to a
 * point in the world. SetData writes the message and picks either a gamepad button icon or a
 * keyboard key label, depending on whether the gamepad is in use. It then sizes the stack
 * container and rebuilds its elements. Each frame, Update projects the world point through the
 * current scene's camera and centres the box on it. Draw only draws the container, which holds no
 * elements until SetData runs.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HUD;
using DLCLib.Input;
using SpriteSheetRuntime;

namespace DLCLib.HUD
{
	public class ButtonCallout : Callout
	{
		protected SpriteSheet spriteSheet;

		protected HUDStackContainer container;

		protected HUDIcon buttonIcon;
		protected HUDKeyText keyText;
		protected HUDText text;

		protected AlignmentConstraints keyTextAlignmentConstraints;
		protected AlignmentConstraints buttonIconAlignmentConstraints;
		protected AlignmentConstraints textAlignmentConstraints;

		public ButtonCallout( SpriteFont font, SpriteSheet spriteSheet )
			: base()
		{
			this.spriteSheet = spriteSheet;

			// initialize the appropriate components
			container = new HUDStackContainer( new Vector2( 10 ), false );
			container.BackgroundColor = ColorUtil.ButtonCalloutBackground;
			container.BorderColor = ColorUtil.ButtonCalloutBorder;
			container.HasBorder = true;
			container.BorderThickness = 3;
			container.DropShadowColor = ColorUtil.ButtonCalloutDropShadow;
			container.HasDropShadow = true;

			text = new HUDText( font, 1 );
			text.Tint = ColorUtil.ButtonCalloutText;
			text.TextDropShadowColor = ColorUtil.ButtonCalloutTextShadow;
			text.HasTextDropShadow = true;

			buttonIcon = new HUDIcon( new Vector2( 32 ) );
			// The icon always samples the sprite sheet's texture; SetData changes only its source
			// rectangle.
			buttonIcon.Texture = spriteSheet.Texture;

			keyText = new HUDKeyText( font, InputAction.Action );

			keyTextAlignmentConstraints = new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 5 };
			textAlignmentConstraints = new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 10 };
			buttonIconAlignmentConstraints = new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 5 };
		}

		public void SetData( Vector2 position, Buttons button, InputAction action, string message )
		{
			worldSpacePosition = position;

			bool isUsingGamepad = DLCInputManager.Instance.IsUsingGamepad;

			text.ClearString();
			text.Append( message );

			text.SetSize( text.MeasureString() );

			if( isUsingGamepad )
			{
				// Only X and A have glyphs here; any other button leaves the icon with the source
				// rectangle from an earlier call.
				switch( button )
				{
					case Buttons.X:
						buttonIcon.SourceRectangle = spriteSheet.SourceRectangle( "button_x" );
						break;
					case Buttons.A:
						buttonIcon.SourceRectangle = spriteSheet.SourceRectangle( "button_a" );
						break;
				}

				buttonIcon.Visible = true;
				keyText.Visible = false;
			}
			else
			{
				keyText.SetAction( action );

				buttonIcon.Visible = false;
				keyText.Visible = true;
			}

			container.ClearElements();
			if( isUsingGamepad )
			{
				// Width is 5 pad + icon + 10 gap + text + 5 pad. For example, a 32-wide icon and
				// 100-wide text give 152, and the height is 32 + 10 = 42.
				container.SetSize( new Vector2( 5 + buttonIcon.Size.X + 10 + text.Size.X + 5, buttonIcon.Size.Y + 10 ) );
				container.AddElement( buttonIcon, buttonIconAlignmentConstraints );
			}
			else
			{
				container.SetSize( new Vector2( 5 + keyText.Size.X + 10 + text.Size.X + 5, keyText.Size.Y + 15 ) );
				container.AddElement( keyText, keyTextAlignmentConstraints );
			}

			container.AddElement( text, textAlignmentConstraints );

			container.Layout();
		}

		public override void Update( float dt )
		{
			base.Update( dt );

			Vector2 pos = Core.Singleton<SceneManager>.Instance.CurrentScene.Camera.WorldSpaceToScreenSpace( worldSpacePosition );
			// Subtracting half the size puts the box's centre on the projected point.
			container.SetPosition( pos - (container.Size / 2f) );

			container.Layout();
		}

		public override void Draw( GameTime gameTime, SpriteBatch spriteBatch )
		{
			container.Draw( gameTime, spriteBatch );
		}


	}
}
