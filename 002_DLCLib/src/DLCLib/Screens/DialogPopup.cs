/*
 * Shows a conversation one line at a time as a popup screen that does not steal focus, passing
 * each line to the scene's shared dialog display. SetData resets the position and shows the first
 * line. Accept input either skips to the end of the line being typed or, once the line is
 * complete, runs the accept action and moves on. After the last line, or on an allowed cancel,
 * EndConversation closes the display, restores the camera offset, tells the scene's
 * ConversationManager, runs the completion action and exits the screen. The three actions are
 * filled only while the last line is showing.
 */
using System;
using Core;
using Core.Input;
using DLCDataTypes;
using DLCLib.HUD;
using DLCLib.Input;
using DLCLib.Conversation;
using Microsoft.Xna.Framework;

namespace DLCLib.Screens
{
    public class DialogPopup : GameStateManagement.GameScreen
    {
        public Action OnAccept;
        public Action OnDecline;
        public Action OnComplete;

        protected bool isComplete = false;
        protected ConversationData currentConversation;
        protected int currentDialogIndex = 0;
        protected DialogDisplay dialogDisplay = null;
        /// <summary>
        /// True when the first speaker is filler. Such conversations leave the camera offset alone,
        /// both on start and on end.
        /// </summary>
        protected bool overrideCameraOffsetForFiller = false;

        public DialogPopup()
        {
            IsPopup = true;
            StealsFocus = false;
            TransitionOffTime = TimeSpan.FromSeconds( 0.1f );
        }

        public void SetData( ConversationData data, bool forceLeftDialog )
        {
            this.isComplete = false;
            this.currentDialogIndex = 0;
            this.currentConversation = data;
            // Reads DialogList[0], so the conversation must have at least one line.
            this.overrideCameraOffsetForFiller = (data.DialogList[0].Speaker.Equals("filler") == true);
            dialogDisplay = Singleton<SceneManager>.Instance.CurrentScene.HUDManager.DialogDisplay;
            
            // The camera moves to (0, -3) only when no NIS holds control and the first speaker is
            // not filler. EndConversation runs the same test again before setting (0, -1).
            if (ShouldOffsetCamera())
            {
                Singleton<SceneManager>.Instance.CurrentScene.Camera.Offset = new Vector2( 0, -3.0f );
            }

            ShowNextDialog( forceLeftDialog );
        }

        protected bool ShouldOffsetCamera()
        {
            return (!Singleton<SceneManager>.Instance.CurrentScene.NISManager.HasControl && overrideCameraOffsetForFiller == false);
        }

        protected void ShowNextDialog(bool forceLeftDialog)
        {
            Scene _scene = Singleton<SceneManager>.Instance.CurrentScene;

            DialogData dialogData = currentConversation.DialogList[currentDialogIndex];
            // Each speaker must be the name of an NPC in the scene, because the display name and
            // the icon are read from that NPC.
            Character.NPC npc = _scene.NPCManager.GetNPCByName(dialogData.Speaker);
            string speaker = npc.DisplayName;
            string text = dialogData.Text;
            Render.Animation icon = npc.ConversationAnimation;
            bool appendText = false;
            // Consecutive lines by the same speaker are appended to the open box. For lines by A,
            // A, B, appendText is false, true, false.
            if (currentDialogIndex > 0)
            {
                DialogData previousDialog = currentConversation.DialogList[currentDialogIndex - 1];
                appendText = previousDialog.Speaker.Equals(dialogData.Speaker);
            }

            dialogDisplay.AddDialog( speaker, text, icon, appendText, forceLeftDialog );

            // Only the last line carries actions. On earlier lines they are nulled, so accepting
            // mid-conversation fires nothing. With 3 lines, index 2 loads all three actions from
            // the data.
            if (currentDialogIndex == currentConversation.DialogList.Count - 1) // on last dialog?
            {
                // when we reach the last dialog pop up, have the buttons do stuff
                OnAccept = ConversationManager.GetAction( currentConversation.OnAccept );
                OnDecline = ConversationManager.GetAction( currentConversation.OnDecline );
                OnComplete = ConversationManager.GetAction( currentConversation.OnComplete );
            }
            else
            {
                OnAccept = null;
                OnDecline = null;
                OnComplete = null;
            }
        }

        public void ContinueConversation()
        {
            // Moving past the last index ends the conversation. With 3 lines, accepting on index 2
            // moves to 3 and closes.
            currentDialogIndex++;
            if (currentDialogIndex >= currentConversation.DialogList.Count)
            {
                EndConversation();
            }
            else
            {
                ShowNextDialog( false );
            }
        }

        public void EndConversation()
        {
            // The conversation manager is marked inactive before OnComplete runs, and ExitScreen
            // comes last.
            dialogDisplay.Close();

            if (ShouldOffsetCamera())
            {
                Singleton<SceneManager>.Instance.CurrentScene.Camera.Offset = new Vector2(0, -1.0f);
            }

            Singleton<SceneManager>.Instance.CurrentScene.ConversationManager.EndConversation();

            if (OnComplete != null)
            {
                OnComplete();
            }

            ExitScreen();
        }

        internal void CancelConversation()
        {
            // Cancel does nothing when the data forbids it. Otherwise OnDecline runs first (it is
            // non-null only on the last line), and then the normal ending, so OnComplete also
            // fires on a cancel.
            if (currentConversation.CanBeCancelled)
            {
                if (OnDecline != null)
                {
                    OnDecline();
                }
                EndConversation();
            }
        }

        public override void HandleInput( InputState input )
        {
            base.HandleInput( input );

            PlayerIndex index;
            // Both the A-button menu select and the game's Action input count as accept.
            if ( input.IsMenuSelectWithA(ControllingPlayer, out index) || DLCInputManager.Instance.CheckAction( InputAction.Action, input, true ) )
            {
                // A press while the text is still appearing only completes the line. A second
                // press then accepts and advances.
                if (dialogDisplay.IsCurrentDialogComplete())
                {
                    if (OnAccept != null)
                    {
                        OnAccept();
                    }
                    ContinueConversation();
                }
                else
                {
                    dialogDisplay.SkipCurrentDialog();
                }
            }
            else if (input.IsMenuCancel( ControllingPlayer, out index ))
            {
                CancelConversation();
            }
        }

        public override void Update( GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen )
        {
            base.Update( gameTime, otherScreenHasFocus, coveredByOtherScreen );
        }

        public override void Draw( GameTime gameTime )
        {
            base.Draw( gameTime );
            // The dialog display is updated from Draw rather than Update, so it advances once per
            // drawn frame.
            dialogDisplay.Update( gameTime );
        }
    }
}
