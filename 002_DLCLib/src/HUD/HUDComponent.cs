using Microsoft.Xna.Framework;

namespace HUD
{
    /// <summary>
    /// A HUD readout owned by a HUDManager, which loads it once and updates and draws it while it
    /// is Enabled.
    /// </summary>
    public class HUDComponent : HUDContainer
    {
        protected HUDManager hudManager;

        public bool Enabled { get; set; }
        public bool UseWorldSpace { get; protected set; }
        public bool DrawInWorld { get; protected set; }

        public HUDComponent(HUDManager hudManager, Vector2 size, bool useWorldSpace)
            : base(size)
        {
            this.hudManager = hudManager;
            UseWorldSpace = useWorldSpace;
            Enabled = true;
        }

        public virtual void LoadContent()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }
    }
}
