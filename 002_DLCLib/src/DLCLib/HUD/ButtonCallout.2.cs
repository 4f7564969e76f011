/*
 * Shows a prompt pinned to a point in the world: a bordered box holding either a gamepad button
 * icon or a keyboard key label, next to a message. SetData rebuilds the box for whichever input
 * device is in use at that moment, sizes it and lays it out. Update converts the stored world
 * position to screen space every frame and centres the box on it. Draw only draws the box. The
 * container holds no elements until SetData has run.
 */
using System;
using System.Linq;
using HUD;
using DLCLib.Input;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DLCLib.HUD
{
  public class ButtonCallout : Callout
  {
    protected SpriteSheet spriteSheet;
    protected HUDStackContainer container;
    protected HUDIcon buttonIcon;
    protected HUDKeyText keyText;
    protected HUDText text;
    protected AlignmentConstraints keyTextAlignmentConstraints;
    protected AlignmentConstraints buttonIconAlignmentConstraints;
    protected AlignmentConstraints textAlignmentConstraints;

    public ButtonCallout(SpriteFont font, SpriteSheet spriteSheet) : base()
    {
      this.spriteSheet = spriteSheet;
      container = new HUDStackContainer(new Vector2(10), false);
      container.BackgroundColor = ColorUtil.ButtonCalloutBackground;
      container.BorderColor = ColorUtil.ButtonCalloutBorder;
      container.HasBorder = true;
      container.BorderThickness = 3;
      container.DropShadowColor = ColorUtil.ButtonCalloutDropShadow;
      container.HasDropShadow = true;
      text = new HUDText(font);
      text.Tint = ColorUtil.ButtonCalloutText;
      text.TextDropShadowColor = ColorUtil.ButtonCalloutTextShadow;
      text.HasTextDropShadow = true;
      buttonIcon = new HUDIcon(new Vector2(32));
      buttonIcon.Texture = spriteSheet.Texture;
      keyText = new HUDKeyText(font, InputAction.Action);
      keyTextAlignmentConstraints = new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 5 };
      textAlignmentConstraints = new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 10 };
      buttonIconAlignmentConstraints = new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 5 };
    }

    public void SetData(Vector2 position, Buttons button, InputAction action, string message)
    {
      worldSpacePosition = position;
      // The input mode is read once here. Switching devices later does not change the callout
      // until SetData is called again.
      Boolean isUsingGamepad = DLCInputManager.Instance.IsUsingGamepad;

      text.ClearString();
      text.Append(message);
      // The text element is sized to its measured string, and that size feeds the container width
      // below.
      text.SetSize(text.MeasureString());

      if (isUsingGamepad)
      {
        // Only A and X set a source rectangle. Any other button keeps whatever rectangle the icon
        // had before.
        switch (button)
        {
          case Buttons.A:
            buttonIcon.SourceRectangle = spriteSheet.SourceRectangle("button_a");
            break;
          case Buttons.X:
            buttonIcon.SourceRectangle = spriteSheet.SourceRectangle("button_x");
            break;
        }
        buttonIcon.Visible = true;
        keyText.Visible = false;
      }
      else
      {
        keyText.SetAction(action);
        buttonIcon.Visible = false;
        keyText.Visible = true;
      }

      // The container is cleared before elements are added again, so repeated SetData calls do not
      // stack duplicates.
      container.ClearElements();

      if (isUsingGamepad)
      {
        // Width is 5 + icon + 10 + text + 5. With the 32-pixel icon and 100-pixel text that gives
        // 152, and the height is 32 + 10 = 42.
        container.SetSize(new Vector2(5 + buttonIcon.Size.X + 10 + text.Size.X + 5, buttonIcon.Size.Y + 10));
        container.AddElement(buttonIcon, buttonIconAlignmentConstraints);
      }
      else
      {
        // Same width formula as the gamepad case, using the key label's width, but the height adds
        // 15 instead of 10.
        container.SetSize(new Vector2(5 + keyText.Size.X + 10 + text.Size.X + 5, keyText.Size.Y + 15));
        container.AddElement(keyText, keyTextAlignmentConstraints);
      }

      container.AddElement(text, textAlignmentConstraints);
      container.Layout();
    }

    public override void Update(float dt)
    {
      base.Update(dt);
      Vector2 position = Core.Singleton<SceneManager>.Instance.CurrentScene.Camera.WorldSpaceToScreenSpace(worldSpacePosition);
      // Subtracting half the size centres the box on the projected point. Layout runs again so the
      // children follow the container to its new position.
      container.SetPosition(position - container.Size / 2);
      container.Layout();      
    }

    public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
    {
      container.Draw(gameTime, spriteBatch);
    }
  }
}
