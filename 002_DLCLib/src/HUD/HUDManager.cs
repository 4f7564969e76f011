/*
 * Base for HUD managers. It keeps an ordered list of components and a blank texture in static
 * fields shared by all instances, and forwards load, update and draw to each component. Drawing is
 * split into screen, world and in-world passes using each component's flags. A component with
 * DrawInWorld set draws in the in-world pass, and also in the screen pass if UseWorldSpace is
 * false.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Input;
using Tweaker;
using SpriteSheetRuntime;

namespace HUD
{
	public abstract class HUDManager
	{
		protected static readonly int MAX_NUM_HUDCOMPONENTS = 20;

		[TweakBool]
		protected static bool DRAW_HUD_BOUNDS = false;

		public static Texture2D BlankTexture;
		public static Rectangle BlankTextureSourceRectangle;

		public SpriteSheet SpriteSheet { get; protected set; }
		public SpriteFont Font { get; protected set; }
		public SpriteFont LargeFont { get; protected set; }

		protected List<HUDComponent> hudComponents;

		public HUDManager()
		{
			hudComponents = new List<HUDComponent>( MAX_NUM_HUDCOMPONENTS );
		}

		public virtual void AddComponent( HUDComponent component )
		{
			hudComponents.Add( component );
		}

		public virtual void LoadContent( Texture2D blankTexture )
		{
			BlankTexture = blankTexture;

			foreach( HUDComponent c in hudComponents )
				c.LoadContent();
		}

		public virtual void Update( GameTime gameTime )
		{
			foreach( HUDComponent c in hudComponents )
			{
				// Only Enabled is checked, so a disabled component is neither updated nor drawn by
				// any pass.
				if( c.Enabled )
					c.Update( gameTime );
            }
		}

		public virtual void DrawScreenSpace( GameTime gameTime, SpriteBatch spriteBatch )
		{
			foreach( HUDComponent c in hudComponents )
			{
				if( c.Enabled && !c.UseWorldSpace )
					c.Draw(gameTime, spriteBatch );
			}
		}

		public virtual void DrawWorldSpace( GameTime gameTime, SpriteBatch spriteBatch )
		{
			foreach( HUDComponent c in hudComponents )
			{
				// World-space components that also draw in world are left to DrawInWorld, so they
				// are not drawn twice.
				if( c.Enabled && c.UseWorldSpace && !c.DrawInWorld )
					c.Draw( gameTime, spriteBatch );
			}
		}

		public virtual void DrawInWorld( GameTime gameTime, SpriteBatch spriteBatch )
		{
			foreach( HUDComponent c in hudComponents )
			{
				if( c.Enabled && c.DrawInWorld )
					c.Draw( gameTime, spriteBatch );
			}
		}
	}
}
