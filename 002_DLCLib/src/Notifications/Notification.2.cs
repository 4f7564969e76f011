/*
 * Plain data holder for a notification: title, description, texture with source rectangle and
 * tint, and the name of a sound cue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Notifications
{
    public class Notification
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public Texture2D Texture { get; set; }

        public Rectangle SourceRectangle { get; set; }

        public Color Tint { get; set; }

        public string CueName { get; set; }
    }
}
