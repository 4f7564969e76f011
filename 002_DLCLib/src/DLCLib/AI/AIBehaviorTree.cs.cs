/*
 * Base for mob decision logic: each behavior keeps the mob it was built for and returns a
 * MobAction from Think(dt), while EmptyBehavior always returns MobAction.None.
 */
using DLCLib.Character;
using Microsoft.Xna.Framework;

namespace DLCLib.AI
{
    public abstract class MobBehavior
    {
        protected Mob mob;

        public abstract MobAction Think(float dt);

        public MobBehavior(Mob mob)
        {
            this.mob = mob;
        }
    }

    public class EmptyBehavior : MobBehavior
    {
        public EmptyBehavior(Mob mob) : base(mob) { }

        public override MobAction Think(float dt)
        {
            return MobAction.None;
        }
    }
}
