using Microsoft.Xna.Framework;

namespace DLCLib.Character
{
    /// <summary>
    /// An NPC the player's sword can hurt and kill.
    /// </summary>
    public class TrollNPC : NPC
    {
        public TrollNPC(string fileName) : base(fileName)
        {
            canDie = true;
            canTakeDamage = true;
            MaxHealth = 10;
            Health = MaxHealth;
        }
    }
}
