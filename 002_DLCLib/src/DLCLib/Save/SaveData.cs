/*
 * Holds one save's state: player position and inventory, the name and state of each DLC pack and
 * each awardment, map state, music type, a list of event strings and an elapsed tick count. The
 * empty constructor sets nothing, so every list and reference field starts null.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using DLCLib.Audio;
using DLCLib.DLC;
using DLCLib.World;
using AwardmentDataTypes;
using DLCDataTypes;

namespace DLCLib.Save
{
    public class SaveData
    {
        public struct AwardmentSaveData
        {
            public string Name;
            public AwardmentDataTypes.AwardmentState State;
        }

        public struct DLCPackSaveData
        {
            public string Name;
            public DLCPackStateEnum State;
        }

        public Vector2 PlayerPosition;

        public Inventory PlayerInventory;

        public List<DLCPackSaveData> DLCPacks; //{"name", state}

        public List<AwardmentSaveData> Awardments;

        public MapState MapState;

        public MusicPlayer.MusicTypeEnum MusicType;

        public List<string> EventList;

        public long ElapsedTicks;

        public SaveData()
        {
        }
    }
}
