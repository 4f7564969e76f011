using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace DLCDataTypes
{
    /// <summary>
    /// A cutscene (data/nis/*): steps played one after another while the NIS holds control.
    /// </summary>
    public class NISScriptData
    {
        public string Name;
        [ContentSerializer(Optional = true)]
        public bool ShowCoinDisplay;
        [ContentSerializer(Optional = true)]
        public bool OverrideAudioPack;
        public List<NISStepData> Steps;
    }

    /// <summary>
    /// Target names an NPC ("player" is the player); Value a conversation, locator, music cue or
    /// fade direction ("out" to black, "in" from black). A step lasts Time seconds; a Dialog step
    /// lasts until its conversation signals SignalNISContinue.
    /// </summary>
    public class NISStepData
    {
        public NISStepType Type;
        [ContentSerializer(Optional = true)]
        public string Target;
        [ContentSerializer(Optional = true)]
        public string Value;
        [ContentSerializer(Optional = true)]
        public float Time;
    }

    public enum NISStepType
    {
        /// <summary>Does nothing.</summary>
        Wait,
        /// <summary>Starts Target's conversation Value.</summary>
        Dialog,
        /// <summary>Pans the camera to locator Value.</summary>
        Camera,
        /// <summary>Puts Target at locator Value.</summary>
        Teleport,
        /// <summary>Walks Target to locator Value.</summary>
        Move,
        /// <summary>Plays music cue Value until StopNISMusic.</summary>
        Music,
        /// <summary>Swirls the screen.</summary>
        Swirl,
        /// <summary>Fades the screen "out" to black or "in" from black.</summary>
        Fade,
    }
}
