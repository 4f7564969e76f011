using Microsoft.Xna.Framework.Graphics;

namespace DLCLib.Effects
{
    /// <summary>
    /// Placeholder for the HD Brown post effect, whose shader is art that can't be compiled
    /// here: it draws the scene unchanged, as SpriteBatch's own effect does, and EffectsManager's
    /// brown tint gives the look.
    /// </summary>
    public class HDBrownEffect : SpriteEffect
    {
        public HDBrownEffect(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }
    }
}
