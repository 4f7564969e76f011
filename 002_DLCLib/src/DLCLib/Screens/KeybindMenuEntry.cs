/*
 * Shows one input action as a menu row, with the action's name as a label and its current binding
 * as the field text. The constructor builds and styles the field, and UpdateText rewrites the
 * binding text from DLCInputManager whenever it changes. OnDeleted lets the owning screen raise
 * Deleted for this row.
 */
using GameStateManagement;
using HUD;
using System;
using DLCLib.HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DLCLib.Input;

namespace DLCLib.Screens
{
    public class KeybindMenuEntry : DLCMenuEntry
    {

        public event EventHandler<PlayerIndexEventArgs> Deleted;

        protected HUDTextField TextField;

        protected InputAction action;

        public InputAction Action
        {
            get { return action; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public KeybindMenuEntry(SpriteFont font, int menuOrder, InputAction action)
            : base(new Vector2(360, 35), menuOrder)
        {
            this.action = action;
            // The label comes from InputUtil.GetInputActionString, and the field text starts empty
            // until UpdateText fills it below.
            TextField = HUDUtil.CreateField(InputUtil.GetInputActionString(action), new Vector2(175, 30), new Vector2(175, 30), font);
            // Border, drop shadow and background are turned off so only the plain text shows
            // inside the entry.
            TextField.LabelText.HasBorder = false;
            TextField.LabelText.HasDropShadow = false;
            TextField.LabelText.BackgroundColor = Color.Transparent;
            
            AddElement(
                TextField,
                new AlignmentConstraints()
                {
                    AlignmentType = Alignment.Center,
                    AllowOutsideSafeArea = true
                }
            );

            UpdateText();
        }

        public void UpdateText()
        {
            TextField.FieldText.ClearString();
            TextField.FieldText.Append(DLCInputManager.Instance.GetBinding(action).ToString());
            // The binding string can change width, so the entry is laid out again after each
            // rewrite.
            Layout();
        }

        public void OnDeleted(PlayerIndex playerIndex)
        {
            // With no subscribers the call does nothing.
            if (Deleted != null)
            {
                Deleted(this, new PlayerIndexEventArgs(playerIndex));
            }
        }
    }
}
