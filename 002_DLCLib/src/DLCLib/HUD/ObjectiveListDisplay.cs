/*
 * Shows a headed list of objective strings, each row with a checkbox icon, and hides itself while
 * a conversation is active. SetObjectives and MarkObjectivesComplete both change state and then
 * call RebuildAll. RebuildAll clears every element, recreates the header and one row per stored
 * string inside objectivesContainer, adds that container back and runs Layout. LoadContent must
 * run before either call, because it loads the fonts and creates the container the rebuild fills.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Core;

using HUD;



namespace DLCLib.HUD
{
    public class ObjectiveListDisplay : HUDComponent
    {
        /// <summary>
        /// Passed to the base constructor as the component's size.
        /// </summary>
        protected static Vector2 DEFAULT_SIZE = new Vector2(800, 500);

        protected SpriteFont font;
        protected SpriteFont headerFont;
        protected HUDStackContainer objectivesContainer;

        /// <summary>
        /// One flag for the whole list: once set, every row is drawn checked, and nothing in this
        /// class clears it.
        /// </summary>
        protected bool isComplete = false;

        protected List<string> objectiveStrings;


        public ObjectiveListDisplay(HUDManager hudManager) : base(hudManager, DEFAULT_SIZE, false) 
        {
            // Replaces the layout manager set up by the base class with a StackLayoutManager built
            // over the same client area.
            layoutManager = new StackLayoutManager(layoutManager.ClientArea);
            
            objectiveStrings = new List<string>();
        }

        public override void LoadContent()
        {
            font = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "objectiveDisplayFont"));
            headerFont = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "objectiveDisplayHeaderFont"));

            objectivesContainer = new HUDStackContainer(new Vector2(800, 500), true);            
        }

        public void SetObjectives(List<string> objectivesToAdd)
        {
            // The strings are copied into the display's own list, so later changes to the caller's
            // list do not change what is shown until SetObjectives is called again. A null list
            // throws during enumeration.
            objectiveStrings.Clear();
            foreach (string s in objectivesToAdd)
            {
                objectiveStrings.Add(s);
            }

            RebuildAll();
        }

        /// <summary>
        /// Add the given objective to the display. Must Layout() afterwards
        /// </summary>
        void AddObjective(string objectiveStr, SpriteFont fontToUse)
        {
            // Row height is the font's height for one capital W. Every row is 800 wide, the same
            // width as the outer container.
            float height = fontToUse.MeasureString("W").Y;

            //create outer spacing container
            HUDStackContainer spacerContainer = new HUDStackContainer(new Vector2(800, height), false);

            //create icon
            if (isComplete)
            {
                // Both branches add a 32 by 32 icon padded 32 from the left. They differ only in
                // the sprite name taken from the HUD manager's sheet.
                HUDIcon completedIcon = new HUDIcon(new Vector2(32));

                completedIcon.Texture = hudManager.SpriteSheet.Texture;
                completedIcon.SourceRectangle = hudManager.SpriteSheet.SourceRectangle("hud_checkbox_checked");
                spacerContainer.AddElement(completedIcon, new AlignmentConstraints() { AlignmentType = Alignment.Left, HorizontalPad = 32 });
            }
            else
            {
                HUDIcon notCompletedIcon = new HUDIcon(new Vector2(32));

                notCompletedIcon.Texture = hudManager.SpriteSheet.Texture;
                notCompletedIcon.SourceRectangle = hudManager.SpriteSheet.SourceRectangle("hud_checkbox_unchecked");
                spacerContainer.AddElement(notCompletedIcon, new AlignmentConstraints() { AlignmentType = Alignment.Left, HorizontalPad = 32 });
            }


            //create text
            HUDText text = HUDUtil.CreateText(fontToUse, objectiveStr.Length);

            // CreateText sized the text to objectiveStr.Length, so this append fills it exactly.
            text.Append(objectiveStr);
            spacerContainer.AddElement(text, new AlignmentConstraints() { AlignmentType = Alignment.Left });
            
            //add created objective to container
            objectivesContainer.AddElement(spacerContainer, new AlignmentConstraints() { AlignmentType = Alignment.Left });
        }

        void AddHeader(string headerStr)
        {
            HUDText headerText = HUDUtil.CreateText(headerFont, headerStr.Length);
            headerText.Append(headerStr);

            float height = headerFont.MeasureString("W").Y;
            HUDStackContainer spacerContainer = new HUDStackContainer(new Vector2(800, height), false);
            spacerContainer.AddElement(headerText, new AlignmentConstraints() { AlignmentType = Alignment.Left });

            objectivesContainer.AddElement(spacerContainer, new AlignmentConstraints() { AlignmentType = Alignment.Left });
        }

        public void MarkObjectivesComplete()
        {
            isComplete = true;

            RebuildAll();
        }

        protected void RebuildAll()
        {
            // The component and the container are both emptied first, so repeated rebuilds do not
            // pile up duplicate headers or rows.
            ClearElements();
            objectivesContainer.ClearElements();

            AddHeader("Objectives:");

            foreach (string objectiveStr in objectiveStrings)
            {
                AddObjective(objectiveStr, font);
            }

            AddElement(objectivesContainer, new AlignmentConstraints() { AlignmentType = Alignment.Left });
            // Layout runs once after every row has been added, not once per row.
            Layout();
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // While the current scene's conversation is active, the base draw is skipped, so the
            // list disappears but keeps its state.
            if (!Singleton<SceneManager>.Instance.CurrentScene.ConversationManager.IsActive)
            {
                base.Draw(gameTime, spriteBatch);
            }
        }
    }
}
