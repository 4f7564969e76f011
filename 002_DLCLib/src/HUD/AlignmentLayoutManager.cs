using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
    /// <summary>
    /// Places each element on its own: the alignment picks an edge or the centre of the safe area
    /// (the client area when the element may leave the safe area), margins move it inward by a
    /// fraction of that area and pads shift it by pixels.
    /// </summary>
    public class AlignmentLayoutManager : AbstractLayoutManager
    {
        protected List<KeyValuePair<ILayoutable, AlignmentConstraints>> elements = new List<KeyValuePair<ILayoutable, AlignmentConstraints>>();

        public AlignmentLayoutManager(Rectangle clientArea)
            : base(clientArea)
        {
        }

        public AlignmentLayoutManager(Rectangle clientArea, Rectangle safeArea)
            : base(clientArea, safeArea)
        {
        }

        public AlignmentLayoutManager(Viewport viewport)
            : base(viewport)
        {
        }

        public override void AddElement(ILayoutable element, AlignmentConstraints constraints)
        {
            elements.Add(new KeyValuePair<ILayoutable, AlignmentConstraints>(element, constraints));
        }

        public override void ClearElements()
        {
            elements.Clear();
        }

        public override void Layout()
        {
            foreach (KeyValuePair<ILayoutable, AlignmentConstraints> pair in elements)
            {
                AlignmentConstraints c = pair.Value;
                Rectangle area = c.AllowOutsideSafeArea ? ClientArea : SafeArea;
                Vector2 size = pair.Key.GetSize();

                float x = Align(c.AlignmentType, Alignment.Right, Alignment.HorizontalCenter, area.X, area.Width, size.X, c.HorizontalMargin);
                float y = Align(c.AlignmentType, Alignment.Bottom, Alignment.VerticalCenter, area.Y, area.Height, size.Y, c.VerticalMargin);

                pair.Key.SetPosition(new Vector2(x + c.HorizontalPad, y + c.VerticalPad));
                pair.Key.Layout();
            }
        }
    }
}
