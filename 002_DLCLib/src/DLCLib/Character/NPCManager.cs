/*
 * Stores NPCs keyed by their Name, so other code can look one up by name or refresh the animations
 * of all of them at once.
 */
using System;
using System.Collections.Generic;

namespace DLCLib.Character
{
  public class NPCManager
  {
    protected Dictionary<String, NPC> npcs;

    public NPCManager()
    {
      npcs = new Dictionary<string, NPC>();
    }

    public void AddNPC(NPC npc)
    {
      // Dictionary.Add throws ArgumentException if an NPC with the same Name is already
      // registered.
      npcs.Add(npc.Name, npc);
    }

    public NPC GetNPCByName(String name)
    {
      NPC npc = null;
      // An unknown name leaves npc as null, so callers get null instead of an exception.
      npcs.TryGetValue(name, out npc);

      return npc;
    }

    internal void RefreshNPCAnimations()
    {
      foreach (NPC npc in npcs.Values)
      {
        npc.RefreshAnimations();
      }
    }
  }
}
