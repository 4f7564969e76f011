/*
 * Holds one notification's data: title, description, texture region, tint and cue name, as
 * settable properties with no behavior.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Notifications
{
    public class Notification
    {
        #region Properties

        public String Title { get; set; }
        public String Description { get; set; }
        public Texture2D Texture { get; set; }
        public Rectangle SourceRectangle { get; set; }
        public Color Tint { get; set; }
        public String CueName { get; set; }

        #endregion
    }
}
