/*
 * A HUD element that owns child elements, hands their placement to a layout manager, and draws an
 * optional drop shadow and border plus a background behind them. AddElement and ClearElements keep
 * the element list and the manager in step, while SetPosition and SetSize pass changes to the
 * manager and the three quads so the decorations follow the container. Layout only delegates;
 * drawing goes shadow, border, background, then children in insertion order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.HUD;

namespace HUD
{
    /// <summary>
    /// A HUDElement that contains other HUDElements.
    /// </summary>
    public class HUDContainer : HUDElement
    {
        public AbstractLayoutManager layoutManager;

        protected List<HUDElement> elements;

        protected HUDFilledQuad bgQuad;
        protected float borderThickness;
        protected HUDFilledQuad borderQuad;
        protected Vector2 dropShadowOffset;
        protected HUDFilledQuad dropShadowQuad;

        public Color BackgroundColor
        {
            get { return bgQuad.Tint; }
            set { bgQuad.Tint = value; }
        }
        public Color BorderColor
        {
            get { return borderQuad.Tint; }
            set { borderQuad.Tint = value; }
        }
        public bool HasBorder
        {
            get;
            set;
        }
        /// <summary>
        /// The border quad is the background grown by the thickness on every side and shifted
        /// up-left by it; a 100x50 background with thickness 5 gives a 110x60 border at Position
        /// minus (5, 5).
        /// </summary>
        public float BorderThickness
        {
            get { return borderThickness; }
            set
            {
                borderThickness = value;
                borderQuad.SetSize(bgQuad.Size + new Vector2(borderThickness * 2));
                borderQuad.SetPosition(Position - new Vector2(borderThickness));
            }
        }
        public bool HasDropShadow
        {
            get;
            set;
        }
        public Vector2 DropShadowOffset
        {
            get { return dropShadowOffset; }
            set
            {
                dropShadowOffset = value;
                dropShadowQuad.SetPosition(Position + DropShadowOffset);
            }
        }
        public Color DropShadowColor
        {
            get { return dropShadowQuad.Tint; }
            set { dropShadowQuad.Tint = value; }
        }

        public List<HUDElement> Elements
        {
            get { return elements; }
        }

        /// <summary>
        /// The default manager lays out inside a rectangle at the origin with the size truncated to
        /// whole pixels.
        /// </summary>
        public HUDContainer(Vector2 size) : this(size, new AlignmentLayoutManager(new Rectangle(0, 0, (int)size.X, (int)size.Y))) {}
        public HUDContainer(Vector2 size, AbstractLayoutManager layoutManager)
            : base(size)
        {
            this.layoutManager = layoutManager;

            elements = new List<HUDElement>();

            // Background
            bgQuad = new HUDFilledQuad(size);
            // Each quad is created before its color property is set, since those setters write
            // straight to it; the background starts transparent.
            BackgroundColor = Color.Transparent;
            
            dropShadowQuad = new HUDFilledQuad(size);
            DropShadowColor = ColorUtil.DropShadowColor;
            HasDropShadow = false;

            // Border
            borderQuad = new HUDFilledQuad(size + new Vector2(BorderThickness * 2));
            BorderColor = ColorUtil.BorderColor;
            HasBorder = false;
        }

        public void AddElement(HUDElement element, AlignmentConstraints constraints)
        {
            elements.Add(element);

            layoutManager.AddElement(element, constraints);
        }

        public void ClearElements()
        {
            elements.Clear();

            layoutManager.ClearElements();
        }

        public override void SetPosition(Vector2 pos)
        {
            base.SetPosition(pos);
            layoutManager.SetPosition(pos);
            bgQuad.SetPosition(pos);
            dropShadowQuad.SetPosition(pos + DropShadowOffset);
            borderQuad.SetPosition(pos - new Vector2(borderThickness));
        }

        /// <summary>
        /// Resizing does not itself call Layout.
        /// </summary>
        public override void SetSize(Vector2 size)
        {
            base.SetSize(size);
            layoutManager.SetSize(size);
            bgQuad.SetSize(size);
            dropShadowQuad.SetSize(size);
            borderQuad.SetSize(size + new Vector2(BorderThickness * 2));
        }

        public override void Layout()
        {
            layoutManager.Layout();
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // An invisible container skips its decorations and all of its children.
            if (Visible)
            {
                if (HasDropShadow)
                {
                    dropShadowQuad.Draw(gameTime, spriteBatch);
                }
                if (HasBorder)
                {
                    borderQuad.Draw(gameTime, spriteBatch);
                }
                bgQuad.Draw(gameTime, spriteBatch);
                foreach (HUDElement element in elements)
                {
                    element.Draw(gameTime, spriteBatch);
                }
            }
        }
    }
}
