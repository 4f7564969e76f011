using System.Collections.Generic;

namespace DLCDataTypes
{
    /// <summary>
    /// One NPC as the content describes it (data/npc/&lt;name&gt;): the name shown in dialog, its world
    /// animations and the portraits shown beside its lines.
    /// </summary>
    public class NPCData
    {
        public string DisplayName;
        public List<AnimationData> Animations;
        public List<AnimationData> ConversationAnimations;
    }
}
