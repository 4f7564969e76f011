using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace DLCDataTypes
{
    /// <summary>
    /// One conversation as the content describes it (data/conversations/&lt;npc&gt;/&lt;name&gt;). The
    /// three actions run on the last line: OnAccept when it is accepted, OnDecline when the
    /// conversation is cancelled, OnComplete when it ends.
    /// </summary>
    public class ConversationData
    {
        public List<DialogData> DialogList;
        [ContentSerializer(Optional = true)]
        public bool CanBeCancelled;
        [ContentSerializer(Optional = true)]
        public ConversationActionEnum OnAccept;
        [ContentSerializer(Optional = true)]
        public ConversationActionEnum OnDecline;
        [ContentSerializer(Optional = true)]
        public ConversationActionEnum OnComplete;
    }
}
