/*
 * A menu screen that shows a controls picture with a single Back entry. LoadContent creates the
 * Back entry and a bordered 800×520 image, centred and drawn from the shared sprite sheet. It
 * places a bottom-aligned stack container holding the entry. Menu input accepts A, B, Back, Space,
 * Enter, Escape and the Action and Jump actions. Both the Back entry and the menu input's back
 * callback end in ExitScreen. The screen takes 1.3 seconds to transition on and 0.1 seconds to
 * transition off.
 */
using System;
using System.Collections.Generic;
using DLCLib.Input;
using HUD;
using DLCLib.Screens;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DLCLib
{
  public class ViewXboxControlsMenuScreen : DLCMenuScreen
  {
    protected static float VERT_PADDING = 22.0f;

    protected Texture2D controlsTexture;
    protected HUDIcon controlsIcon;
    protected HUDStackContainer entryContainer;
    protected DLCMenuEntry backEntry;

    public ViewXboxControlsMenuScreen() : base()
    {
      StealsFocus = false;
      TransitionOnTime = TimeSpan.FromSeconds(1.3f);
      TransitionOffTime = TimeSpan.FromSeconds(0.1f);
    }

    public override void LoadContent()
    {
      base.LoadContent();
      backEntry = HUD.HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "Back", MenuEntryBounds.BottomLeft, this);
      backEntry.Selected += BackMenuEntrySelected;
      // Adding the entry to dlcMenuEntries, in addition to the container below, registers it with
      // the base menu screen's entry list.
      dlcMenuEntries.Add(backEntry);

      controlsIcon = new HUDIcon(new Vector2(800, 520));
      controlsIcon.Texture = ScreenManager.SpriteSheet.Texture;
      controlsIcon.SourceRectangle = ScreenManager.SpriteSheet.SourceRectangle("controls_image");
      controlsIcon.BorderColor = Color.Black;
      controlsIcon.HasBorder = true;
      controlsIcon.BorderThickness = 3;
      controlsIcon.HasDropShadow = true;
      controlsIcon.DropShadowColor = Color.Black;
      controlsIcon.DropShadowOffset = new Vector2(10);

      List<Buttons> validButtons = new List<Buttons>() { Buttons.A, Buttons.B, Buttons.Back };
      List<Keys> validKeys = new List<Keys>() { Keys.Space, Keys.Enter, Keys.Escape };
      List<InputAction> validCommands = new List<InputAction>() { InputAction.Action, InputAction.Jump };
      // BackSelected is passed as the menu input's back handler. The input panel is hidden right
      // after it is created.
      EnableInput(new MenuInput(validButtons, validKeys, validCommands,
        "Select", BackSelected), null, null);
      inputPanel.Visible = false;

      AddElement(controlsIcon, new AlignmentConstraints() { AlignmentType = Alignment.Center });

      entryContainer = new HUDStackContainer(new Vector2(800, 300), true);
      // The bottom margin is 0 when the Xbox safe area is in use, and 0.1 otherwise.
      AddElement(entryContainer, new AlignmentConstraints() { AlignmentType = Alignment.BottomCenter, VerticalMargin = GameStateManagement.ScreenManager.USE_XBOX_SAFE_AREA ? 0 : 0.1f });

      AddEntry(backEntry);
      // The stack is fitted to its single entry before the root layout runs, so the entry is
      // placed using the final container size.
      entryContainer.StretchToFitContents();
      container.Layout();
    }

    protected void AddEntry(DLCMenuEntry entry)
    {
      entryContainer.AddElement(entry,
        new AlignmentConstraints()
        {
          AlignmentType = Alignment.Center,
          VerticalPad = VERT_PADDING,
          AllowOutsideSafeArea = true
        });
    }

    protected void BackMenuEntrySelected(Object sender, PlayerIndexEventArgs e)
    {
      BackSelected(e.PlayerIndex);
    }

    protected void BackEntrySelected(object sender, PlayerIndexEventArgs e)
    {
      BackSelected(e.PlayerIndex);
    }

    /// <summary>
    /// The player index is ignored, so any player's back action closes the screen.
    /// </summary>
    protected void BackSelected(PlayerIndex playerIndex)
    {
      ExitScreen();
    }
  }
}
