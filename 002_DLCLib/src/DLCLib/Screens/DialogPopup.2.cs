/*
 * A popup screen that steps through a ConversationData's dialog list one card at a time, feeding
 * each card to the HUD's DialogDisplay. SetData resets the state, optionally offsets the camera
 * and shows the first card. Confirm input either skips the text still being revealed or accepts
 * the card and moves to the next. Only while the last card is shown are OnAccept, OnDecline and
 * OnComplete loaded from ConversationManager.GetAction, so these actions fire only at the end.
 * EndConversation closes the display, restores the camera, tells the scene's ConversationManager,
 * runs OnComplete and exits the screen.
 */
using System;
using Core;
using Core.Input;
using DLCDataTypes;
using DLCLib.Character;
using DLCLib.Conversation;
using DLCLib.Input;
using DLCLib.Render;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DLCLib.HUD;
using GameStateManagement;

namespace DLCLib.Screens
{
    public class DialogPopup : GameScreen
    {
        #region Events

        /// <summary>
        /// These delegates are non-null only while the last card is shown; ShowNextDialog clears
        /// them on every earlier card.
        /// </summary>
        public Action OnAccept;
        public Action OnDecline;
        public Action OnComplete;

        #endregion

        protected bool isComplete;

        protected ConversationData currentConversation;
        protected int currentDialogIndex;
        protected DialogDisplay dialogDisplay;

        /// <summary>
        /// True when the first card's speaker is "filler"; it turns off the camera offset for the
        /// whole conversation.
        /// </summary>
        protected bool overrideCameraOffsetForFiller;

        public DialogPopup()
        {
            IsPopup = true;
            StealsFocus = false;

            TransitionOffTime = TimeSpan.FromSeconds(0.1F);
        }

        /// <summary>
        /// DialogList must hold at least one entry, because the speaker of index 0 is read before
        /// anything else.
        /// </summary>
        public void SetData(ConversationData data, bool forceLeftDialog)
        {
            isComplete = false;
            currentDialogIndex = 0;
            currentConversation = data;
            overrideCameraOffsetForFiller = data.DialogList[0].Speaker.Equals( "filler" );
            dialogDisplay = (DialogDisplay) Singleton<SceneManager>.Instance.CurrentScene.HUDManager.DialogDisplay;
            // The camera is set to (0, -3) here and back to (0, -1) in EndConversation.
            // ShouldOffsetCamera is evaluated again at the end, so the two match only if NIS
            // control has not changed in between.
            if ( ShouldOffsetCamera() )
            {
                Singleton<SceneManager>.Instance.CurrentScene.Camera.Offset = new Vector2( 0f, -3f );
            }
            ShowNextDialog(forceLeftDialog);
        }

        protected bool ShouldOffsetCamera()
        {
            return !Singleton<SceneManager>.Instance.CurrentScene.NISManager.HasControl && !overrideCameraOffsetForFiller;
        }

        /// <summary>
        /// The speaker string must name an NPC in the current scene; its display name and
        /// conversation animation are used without a null check.
        /// </summary>
        protected void ShowNextDialog(bool forceLeftDialog)
        {
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
            DialogData dialogData = currentConversation.DialogList[currentDialogIndex];
            NPC npc = scene.NPCManager.GetNPCByName(dialogData.Speaker);

            String npcName = npc.DisplayName;
            String dialog = dialogData.Text;
            Animation conversationAnimation = npc.ConversationAnimation;
            bool consecutiveCard = false;
            // A card counts as consecutive when the previous card has the same speaker. For
            // speakers A, A, B, index 1 is consecutive and index 2 is not.
            if( currentDialogIndex > 0 )
            {
                DialogData previousDialog = currentConversation.DialogList[ currentDialogIndex - 1 ];
                consecutiveCard = previousDialog.Speaker.Equals( dialogData.Speaker );
            }

            dialogDisplay.AddDialog(npcName, dialog, conversationAnimation, consecutiveCard, forceLeftDialog);

            // With 3 cards the actions are loaded only when currentDialogIndex is 2.
            if (currentDialogIndex == currentConversation.DialogList.Count - 1)
            {
                OnAccept = ConversationManager.GetAction(currentConversation.OnAccept);
                OnDecline = ConversationManager.GetAction(currentConversation.OnDecline);
                OnComplete = ConversationManager.GetAction(currentConversation.OnComplete);
            }
            else
            {
                OnAccept = null;
                OnDecline = null;
                OnComplete = null;
            }
        }

        /// <summary>
        /// Stepping past the last index ends the conversation instead of reading beyond the list.
        /// </summary>
        public void ContinueConversation()
        {
            currentDialogIndex++;

            if (currentDialogIndex >= currentConversation.DialogList.Count)
            {
                EndConversation();
            }
            else
            {
                ShowNextDialog(false);
            }
        }

        public void EndConversation()
        {
            dialogDisplay.Close();
            if ( ShouldOffsetCamera() )
            {
                Singleton<SceneManager>.Instance.CurrentScene.Camera.Offset = new Vector2( 0f, -1f );
            }
            Singleton<SceneManager>.Instance.CurrentScene.ConversationManager.EndConversation();

            if (OnComplete != null)
            {
                OnComplete();
            }

            ExitScreen();
        }

        /// <summary>
        /// Does nothing unless the conversation allows cancelling. OnDecline runs only if the last
        /// card is showing, because earlier cards have it cleared; cancelling earlier just ends the
        /// conversation.
        /// </summary>
        internal void CancelConversation()
        {
            if (currentConversation.CanBeCancelled)
            {
                if (OnDecline != null)
                {
                    OnDecline();
                }

                EndConversation();
            }
        }

        #region Overrides

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            PlayerIndex playerIndex;
            // On the last card, OnAccept runs first. ContinueConversation then ends the
            // conversation, which runs OnComplete, so accept comes before complete.
            if (input.IsMenuSelectWithA(ControllingPlayer, out playerIndex) || DLCInputManager.Instance.CheckAction(InputAction.Action, input))
            {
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
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                CancelConversation();
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // The dialog display is advanced from Draw rather than Update, so its text reveal runs
            // once per drawn frame.
            dialogDisplay.Update(gameTime);
        }

        #endregion
    }
}
