/*
 * Base for HUD layout regions. It keeps a client rectangle and a safe rectangle inside it, and
 * leaves adding, clearing and arranging elements to subclasses. Resizing keeps the safe area at
 * the same proportion of the client area, and moving keeps its offset from the client's corner.
 * Subclasses position elements with the shared Align helper along each axis.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
    public abstract class AbstractLayoutManager : ILayoutable
    {
        public Rectangle ClientArea { get; protected set; }
        public Rectangle SafeArea { get; protected set; }

        /// <summary>
        /// With only a client rectangle, the safe area is the whole client area.
        /// </summary>
        public AbstractLayoutManager(Rectangle clientArea )
            : this(clientArea, clientArea )
        {   
        }

        public AbstractLayoutManager(Rectangle clientArea, Rectangle safeArea)
        {
            this.ClientArea = clientArea;
            this.SafeArea = safeArea;
        }

        public AbstractLayoutManager(Viewport viewport)
        {
            ClientArea = new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);
            // The safe area comes from the viewport's TitleSafeArea, not from the client
            // rectangle.
            SafeArea = viewport.TitleSafeArea;
        }

        public Vector2 GetSize()
        {
            return new Vector2( ClientArea.Width, ClientArea.Height );
        }

        internal Vector2 GetSafeSize()
        {
            return new Vector2( SafeArea.Width, SafeArea.Height );
        }

        /// <summary>
        /// This scales the safe area with the client area but keeps the safe area's X and Y. For
        /// example, client 1280×720 with safe 1152×648 gives ratios of 0.9. Resizing to 800×600
        /// then yields a safe area of 720×540.
        /// </summary>
        public void SetSize(Vector2 size)
        {
            var ratioWidth = (float)SafeArea.Width / (float)ClientArea.Width;
            var ratioHeight = (float)SafeArea.Height / (float)ClientArea.Height;
            ClientArea = new Rectangle(ClientArea.X, ClientArea.Y, (int)size.X, (int)size.Y);
            SafeArea = new Rectangle(SafeArea.X, SafeArea.Y, (int)(size.X * ratioWidth), (int)(size.Y * ratioHeight));
        }

        public void SetPosition(Vector2 pos)
        {
            // The safe area keeps its offset from the client corner. For example, client (0,0)
            // with safe (64,36), moved to (100,50), puts the safe area at (164,86).
            var newSafeAreaOffset = new Point(SafeArea.X - ClientArea.X, SafeArea.Y - ClientArea.Y);
            ClientArea = new Rectangle((int)pos.X, (int)pos.Y, ClientArea.Width, ClientArea.Height);
            SafeArea = new Rectangle((int)pos.X + newSafeAreaOffset.X, (int)pos.Y + newSafeAreaOffset.Y, SafeArea.Width, SafeArea.Height);
        }

        public abstract void AddElement(ILayoutable element, AlignmentConstraints constraints);

        public abstract void ClearElements();

        public abstract void Layout();

        /// <summary>
        /// Start of an element along one axis. A margin is a fraction of the length and counts
        /// inward from the far edge when the element is aligned to it.
        /// </summary>
        protected static float Align(Alignment type, Alignment far, Alignment center, float start, float length, float size, float margin)
        {
            // Example with start 0, length 1000, size 200 and margin 0.1: far alignment gives 700,
            // centre gives 400 + 100 = 500, and near gives 100. Far takes precedence when both
            // bits are set.
            if ((type & far) != 0)
                return start + length - size - margin * length;
            if ((type & center) != 0)
                return start + (length - size) / 2 + margin * length;
            return start + margin * length;
        }
    }
}
