/*
 * Shows a held item that swings through one arc each time it is triggered, drawn only while that
 * swing runs. Play starts the swing by creating an interpolator from 0 to 1 on the current scene.
 * Each step of that interpolator writes the rotation field, and completion clears the active flag.
 * DrawWorldSpace reads that flag and the rotation, so it draws nothing until Play has been called
 * and the interpolator has started stepping.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DLCLib
{
    public class AttachedWeapon
    {
        protected Texture2D itemTexture;
        protected Rectangle itemSourceRectangle;
        protected float scale;
        protected float rotation;
        protected bool isActive;
        protected Core.Interpolator interpolator;

        public AttachedWeapon(
            SpriteSheetRuntime.SpriteSheet spriteSheet,
            string textureName,
            float scale)
        {
            itemTexture = spriteSheet.Texture;
            itemSourceRectangle = spriteSheet.SourceRectangle(textureName);
            this.scale = scale;
        }

        public void Play(float duration)
        {
            if (!isActive)
            {
                isActive = true;
                rotation = 0;
                // Calls made while a swing is still running are ignored, so the duration cannot be
                // changed mid-swing. Facing is checked on every step, so turning around mid-swing
                // switches arcs. For example, at step 0.5 the angle is 35° when facing right and
                // -35° when facing left.
                interpolator = SceneManager.Instance.CurrentScene.Interpolators.Create(0f, 1f, duration,
                    (step) =>
                    {
                        if (SceneManager.Instance.CurrentScene.Player.FacingRight)
                        {
                            rotation = MathHelper.Lerp(MathHelper.ToRadians(-20f), MathHelper.ToRadians(90f), step.Value);
                        }
                        else
                        {
                            rotation = MathHelper.Lerp(MathHelper.ToRadians(20f), MathHelper.ToRadians(-90f), step.Value);
                        }
                    },
                    (complete) =>
                    {
                        // Clearing isActive here is the only thing that lets a later Play start a
                        // new swing and that stops drawing.
                        interpolator = null;
                        isActive = false;
                    });
            }
        }

        public void DrawWorldSpace(
            GameTime gameTime,
            SpriteBatch spriteBatch,
            Vector2 position,
            bool flip)
        {
            if (isActive)
            {
                Color tint = Color.White;

                // Silhouette mode darkens the item by the silhouette amount. For example, an
                // amount of 0.75 gives a grey of 0.25.
                if(SceneManager.Instance.CurrentScene.EffectsManager.IsSilhouetteMode &&
                   DLCScreenManager.Instance.IsGameplayScreenOnTop())
                {
                    float silhouetteTint = 1f - SceneManager.Instance.CurrentScene.EffectsManager.SilhouetteAmount;
                    tint = new Color(silhouetteTint, silhouetteTint, silhouetteTint);
                }

                // The origin sits at the horizontal centre (integer-halved width) and 10/scale
                // texels below the bottom edge, so the item pivots around a point under its base.
                // Because the drawn scale is MetersPerPixel*scale, that gap is always
                // 10*MetersPerPixel in world units, whatever the scale.
                spriteBatch.Draw(
                    itemTexture,
                    position,
                    itemSourceRectangle,
                    tint,
                    rotation,
                    new Vector2(itemSourceRectangle.Width / 2, itemSourceRectangle.Height + 10f / scale),
                    Units.MetersPerPixel * scale,
                    flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                    0f);
            }
        }
    }
}
