/*
 * Builds runtime Animation objects from loaded AnimationData. Each frame name is resolved to a
 * rectangle on a sprite sheet taken from the current scene's asset manager, so a scene must be
 * loaded first.
 */
using System.Collections.Generic;
using DLCDataTypes;
using Microsoft.Xna.Framework;

namespace DLCLib.Render
{
    public class AnimationUtil
    {
        public static void ConstructAnimations(List<AnimationData> animDataList, out Dictionary<string, Animation> dict)
        {
            // Entries are keyed by animation name. Dictionary.Add throws if two entries share a
            // name.
            dict = new Dictionary<string, Animation>();
            foreach (AnimationData animData in animDataList)
            {
                Animation anim;
                ConstructAnimation(animData, out anim);

                dict.Add(animData.Name, anim);
            }

        }

        public static void ConstructAnimation(AnimationData animData, out Animation anim)
        {
            SpriteSheetRuntime.SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.GetSpriteSheetByName(animData.SpriteSheetName);
            List<Rectangle> sourceRects = new List<Rectangle>();
            // Frames keep the order of FrameNames, which sets the playback order.
            foreach (string frameName in animData.FrameNames)
            {
                sourceRects.Add(spriteSheet.SourceRectangle(frameName));
            }

            anim = new Animation(spriteSheet.Texture, sourceRects, animData.FrameTime);
        }
    }
}
