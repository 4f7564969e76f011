using System.Collections.Generic;

namespace DLCDataTypes
{
    /// <summary>
    /// A named animation: frames of one of the AssetManager's sprite sheets, each shown for
    /// FrameTime seconds.
    /// </summary>
    public class AnimationData
    {
        public string Name;
        public string SpriteSheetName;
        public List<string> FrameNames;
        public float FrameTime;
    }
}
