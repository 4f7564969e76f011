namespace Core
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// An axis-aligned box given by its center and size. Y grows downward, so the top is the
    /// smaller Y.
    /// </summary>
    public class AABB
    {
        public Vector2 Center { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public AABB()
        {
        }

        public AABB(Vector2 center, float width, float height)
        {
            Center = center;
            Width = width;
            Height = height;
        }

        public Vector2 HalfWidth { get { return new Vector2(Width * 0.5f, 0f); } }
        public Vector2 HalfHeight { get { return new Vector2(0f, Height * 0.5f); } }
        public Vector2 WidthVector { get { return new Vector2(Width, 0f); } }
        public Vector2 TopCenter { get { return Center - HalfHeight; } }
        public Vector2 BottomCenter { get { return Center + HalfHeight; } }
        public Vector2 TopLeft { get { return Center - HalfWidth - HalfHeight; } }

        /// <summary>
        /// True when the other box lies wholly inside this one (touching edges count).
        /// </summary>
        public bool Contains(AABB other)
        {
            return other.Center.X - other.Width * 0.5f >= Center.X - Width * 0.5f &&
                   other.Center.X + other.Width * 0.5f <= Center.X + Width * 0.5f &&
                   other.Center.Y - other.Height * 0.5f >= Center.Y - Height * 0.5f &&
                   other.Center.Y + other.Height * 0.5f <= Center.Y + Height * 0.5f;
        }

        /// <summary>
        /// True when the two boxes overlap or touch.
        /// </summary>
        public bool Intersects(AABB other)
        {
            return System.Math.Abs(Center.X - other.Center.X) <= (Width + other.Width) * 0.5f &&
                   System.Math.Abs(Center.Y - other.Center.Y) <= (Height + other.Height) * 0.5f;
        }
    }
}
