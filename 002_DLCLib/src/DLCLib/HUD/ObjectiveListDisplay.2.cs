/*
 * Shows a HUD panel of objectives under an "Objectives:" header, each row a checkbox icon followed
 * by its text. SetObjectives stores a copy of the strings and MarkObjectivesComplete sets one
 * flag; both then rebuild the whole panel from the stored strings. Because that flag is shared,
 * every row shows the same icon, either all checked or all unchecked. LoadContent must run before
 * either call, since it creates the fonts and the inner container that RebuildAll fills. The panel
 * is not drawn while the current scene's conversation is active.
 */
using System.Collections.Generic;
using System.Linq;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core;
using DLCLib;

namespace DLCLib.HUD
{
    public class ObjectiveListDisplay : HUDComponent
    {
        #region Instance fields

        protected static Vector2 DEFAULT_SIZE = new Vector2(800, 500);

        protected SpriteFont font;
        protected SpriteFont headerFont;
        protected HUDStackContainer objectivesContainer;
        /// <summary>
        /// One flag for all objectives; nothing in this class sets it back to false, so calling
        /// SetObjectives later still draws checked boxes.
        /// </summary>
        protected bool isComplete = false;
        /// <summary>
        /// The latest strings passed to SetObjectives; every rebuild recreates all rows from this
        /// list.
        /// </summary>
        protected List<string> objectiveStrings;
        #endregion

        #region Constructors

        /// <summary>
        /// Create an instance of <see cref="ObjectiveListDisplay"/>.
        /// </summary>
        /// <param name="hudManager">
        /// The <see cref="HUDManager"/> that owns this HUD component.
        /// </param>
        public ObjectiveListDisplay(HUDManager hudManager)
            : base(hudManager, DEFAULT_SIZE, false)
        {
            // Swaps the layout manager the base constructor made for a stack layout over the same
            // client area, so added elements are stacked rather than placed freely.
            layoutManager = new StackLayoutManager(layoutManager.ClientArea);
            objectiveStrings = new List<string>();
        }

        #endregion

        #region Load

        /// <summary>
        /// Load HUD component.
        /// </summary>
        public override void LoadContent()
        {
            font = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(
                System.IO.Path.Combine("font", "objectiveDisplayFont"));

            headerFont = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(
                System.IO.Path.Combine("font", "objectiveDisplayHeaderFont"));

            // Created here rather than in the constructor, so SetObjectives or
            // MarkObjectivesComplete called before LoadContent would find it null.
            objectivesContainer = new HUDStackContainer(new Vector2(800, 500), true);
        }

        #endregion

        #region Objective list manipulation

        public void SetObjectives(List<string> objectivesToAdd)
        {
            // Clearing first makes each call replace the list; the items are copied, so later
            // changes to the caller's list show only after the next call.
            objectiveStrings.Clear();

            foreach (var objective in objectivesToAdd)
            {
                objectiveStrings.Add(objective);
            }

            RebuildAll();
        }

        private void AddObjective(string objectiveStr, SpriteFont fontToUse)
        {  
            // Row height comes from the height of "W" in the given font, so each row is one text
            // line tall.
            Vector2 charSize = fontToUse.MeasureString("W");
            HUDStackContainer HSC = new HUDStackContainer(new Vector2(800, charSize.Y), false);

            // The two branches differ only in the sprite name; each uses a 32-pixel icon with 32
            // pixels of horizontal padding.
            if (isComplete)
            {
                var hudIcon = new HUDIcon(new Vector2(32));
                hudIcon.Texture = hudManager.SpriteSheet.Texture;
                hudIcon.SourceRectangle = hudManager.SpriteSheet.SourceRectangle("hud_checkbox_checked");

                HSC.AddElement(hudIcon, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Left,
                    HorizontalPad = 32
                });
            }
            else
            {
                var hudIcon = new HUDIcon(new Vector2(32));
                hudIcon.Texture = hudManager.SpriteSheet.Texture;
                hudIcon.SourceRectangle = hudManager.SpriteSheet.SourceRectangle("hud_checkbox_unchecked");

                HSC.AddElement(hudIcon, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Left,
                    HorizontalPad = 32
                });
            }

            // The text element is created with room for exactly this string's length.
            HUDText objectiveText = HUDUtil.CreateText(fontToUse, objectiveStr.Length);
            objectiveText.Append(objectiveStr);

            HSC.AddElement(objectiveText, new AlignmentConstraints
            {
                AlignmentType = Alignment.Left,
            });

            objectivesContainer.AddElement(HSC, new AlignmentConstraints
            {
                AlignmentType = Alignment.Left,
            });
        }

        private void AddHeader(string headerStr)
        {
            HUDText headerText = HUDUtil.CreateText(headerFont, headerStr.Length);
            headerText.Append(headerStr);

            Vector2 charSize = headerFont.MeasureString("W");
            HUDStackContainer HSC = new HUDStackContainer(new Vector2(800, charSize.Y), false);

            HSC.AddElement(headerText, new AlignmentConstraints
            {
                AlignmentType = Alignment.Left,
            });

            objectivesContainer.AddElement(HSC, new AlignmentConstraints
            {
                AlignmentType = Alignment.Left,
            });
        }

        public void MarkObjectivesComplete()
        {
            isComplete = true;
            RebuildAll();
        }

        protected void RebuildAll()
        {
            // Clears this component and the inner container so rows from an earlier build are
            // dropped; the container itself is added back once below.
            ClearElements();
            objectivesContainer.ClearElements();

            AddHeader("Objectives:");

            foreach (var objective in objectiveStrings)
            {
                AddObjective(objective, font);
            }

            // The container is added only after all rows are in it, and Layout runs last so
            // positions reflect the final contents.
            AddElement(objectivesContainer, new AlignmentConstraints
            {
                AlignmentType = Alignment.Left,
            });

            Layout();
        }
        #endregion

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Only drawing is skipped during a conversation; the stored objectives and flag are
            // unchanged.
            if (!Singleton<SceneManager>.Instance.CurrentScene.ConversationManager.IsActive)
            {
                base.Draw(gameTime, spriteBatch);
            }
        }

    }
}
