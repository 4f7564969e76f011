using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace HUD
{
    /// <summary>
    /// Lines elements up one after another from the top (or left) of the client area. The pad
    /// along the stacking axis is the gap before an element; across it, the alignment places the
    /// element and the pad shifts it.
    /// </summary>
    public class StackLayoutManager : AbstractLayoutManager
    {
        protected List<KeyValuePair<ILayoutable, AlignmentConstraints>> elements = new List<KeyValuePair<ILayoutable, AlignmentConstraints>>();

        public bool StackVertically { get; set; }

        public StackLayoutManager(Rectangle clientArea)
            : base(clientArea)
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
            float offset = 0;
            foreach (KeyValuePair<ILayoutable, AlignmentConstraints> pair in elements)
            {
                AlignmentConstraints c = pair.Value;
                Vector2 size = pair.Key.GetSize();
                Vector2 pos;
                if (StackVertically)
                {
                    offset += c.VerticalPad;
                    pos = new Vector2(Align(c.AlignmentType, Alignment.Right, Alignment.HorizontalCenter, ClientArea.X, ClientArea.Width, size.X, 0) + c.HorizontalPad, ClientArea.Y + offset);
                    offset += size.Y;
                }
                else
                {
                    offset += c.HorizontalPad;
                    pos = new Vector2(ClientArea.X + offset, Align(c.AlignmentType, Alignment.Bottom, Alignment.VerticalCenter, ClientArea.Y, ClientArea.Height, size.Y, 0) + c.VerticalPad);
                    offset += size.X;
                }

                pair.Key.SetPosition(pos);
                pair.Key.Layout();
            }
        }

        /// <summary>
        /// The size the stacked elements take up: their summed lengths and gaps along the stacking
        /// axis, the largest of them across it.
        /// </summary>
        public Vector2 GetMaxBounds()
        {
            Vector2 bounds = Vector2.Zero;
            foreach (KeyValuePair<ILayoutable, AlignmentConstraints> pair in elements)
            {
                Vector2 size = pair.Key.GetSize();
                if (StackVertically)
                {
                    bounds.X = Math.Max(bounds.X, size.X);
                    bounds.Y += pair.Value.VerticalPad + size.Y;
                }
                else
                {
                    bounds.X += pair.Value.HorizontalPad + size.X;
                    bounds.Y = Math.Max(bounds.Y, size.Y);
                }
            }
            return bounds;
        }
    }
}
