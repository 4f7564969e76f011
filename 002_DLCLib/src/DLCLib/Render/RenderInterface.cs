/*
 * Splits drawing into two contracts, one for an object itself and one for its shadow, each taking
 * the frame's GameTime and a SpriteBatch to draw into.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using SpriteSheetRuntime;
using DLCDataTypes;

namespace DLCLib.Render
{
	interface IRenderable
	{
		void Draw(GameTime gameTime, SpriteBatch spriteBatch);
	}

	interface IShadowCaster
	{
		void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch);
	}
}
