/*
 * Builds the game's HUD. LoadContent loads the HUD sprite sheet and fonts, creates each display
 * and registers it as a component. It then places all displays in one gameplay container, which
 * the alignment layout manager centres in the safe area. The boss coin, health, grindstone and
 * loading displays start hidden. Other code reaches every display through read-only properties to
 * show or update it. ShowHUD decides whether any screen-space HUD drawing happens.
 */
using System.Collections.Generic;
using HUD;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DLCLib.HUD
{
  public class DLCHUDManager : global::HUD.HUDManager
  {
    protected CalloutHUD calloutHUD;
    protected DialogDisplay dialogDisplay;
    protected CoinDisplay coinDisplay;
    protected CoinDisplay bossCoinDisplay;
    protected HealthDisplay healthDisplay;
    protected GrindstoneDisplay grindstoneDisplay;
    protected ZoneDisplay zoneDisplay;
    protected ObjectiveListDisplay objectiveDisplay;
    protected LoadingDisplay loadingDisplay;

    protected HUDContainer gameplayHUD;

    /// <summary>
    /// When false, DrawScreenSpace skips all base drawing. The components themselves stay in place.
    /// </summary>
    public bool ShowHUD
    {
      get;
      set;
    }

    public AbstractLayoutManager LayoutManager
    {
      get;
      protected set;
    }

    public CalloutHUD CalloutHUD
    {
      get
      {
        return calloutHUD;
      }
    }

    public DialogDisplay DialogDisplay
    {
      get
      {
        return dialogDisplay;
      }
    }

    public GrindstoneDisplay GrindstoneDisplay
    {
      get
      {
        return grindstoneDisplay;
      }
    }

    public CoinDisplay CoinDisplay
    {
      get
      {
        return coinDisplay;
      }
    }

    public CoinDisplay BossCoinDisplay
    {
      get
      {
        return bossCoinDisplay;
      }
    }

    public ZoneDisplay ZoneDisplay
    {
      get
      {
        return zoneDisplay;
      }
    }

    public ObjectiveListDisplay ObjectiveDisplay
    {
      get
      {
        return objectiveDisplay;
      }
    }

    public HealthDisplay HealthDisplay
    {
      get
      {
        return healthDisplay;
      }
    }

    public LoadingDisplay LoadingDisplay
    {
      get
      {
        return loadingDisplay;
      }
    }

    public DLCHUDManager(Rectangle clientArea, Rectangle safeArea) : base()
    {
      // The client and safe areas go only to the layout manager, which SetupGameplayHUD later uses
      // to size the gameplay container.
      LayoutManager = new AlignmentLayoutManager(clientArea, safeArea);
      ShowHUD = true;
    }

    public override void LoadContent(Texture2D blankTexture)
    {
      SpriteSheet = Core.Singleton<DLCContentManager>.Instance.Load<SpriteSheet>(System.IO.Path.Combine("texture", "hudSpriteSheet"));
      Font = Core.Singleton<DLCContentManager>.Instance.Load<SpriteFont>(System.IO.Path.Combine("font", "hudFont"));
      LargeFont = Core.Singleton<DLCContentManager>.Instance.Load<SpriteFont>(System.IO.Path.Combine("font", "hudFontLarge"));
      // The component list is replaced here, so anything registered before this call is dropped.
      // Its capacity is the base class's maximum component count.
      hudComponents = new List<HUDComponent>(HUDManager.MAX_NUM_HUDCOMPONENTS);
      
      calloutHUD = new CalloutHUD(this);
      AddComponent(calloutHUD);

      dialogDisplay = new DialogDisplay(this);
      AddComponent(dialogDisplay);

      coinDisplay = new CoinDisplay(this);
      AddComponent(coinDisplay);

      bossCoinDisplay = new CoinDisplay(this);
      bossCoinDisplay.Visible = false;
      AddComponent(bossCoinDisplay);

      healthDisplay = new HealthDisplay(this);
      healthDisplay.Visible = false;
      AddComponent(healthDisplay);

      grindstoneDisplay = new GrindstoneDisplay(this);
      grindstoneDisplay.Visible = false;
      AddComponent(grindstoneDisplay);

      zoneDisplay = new ZoneDisplay(this);
      AddComponent(zoneDisplay);

      objectiveDisplay = new ObjectiveListDisplay(this);
      AddComponent(objectiveDisplay);

      loadingDisplay = new LoadingDisplay(this);
      loadingDisplay.Visible = false;
      AddComponent(loadingDisplay);

      // base.LoadContent runs after all displays are registered. SetupGameplayHUD comes last
      // because it reads coinDisplay.Size and places the displays created above.
      base.LoadContent(blankTexture);
      SetupGameplayHUD();
    }

    /// <summary>
    /// Public so callers can rerun the layout manager after display sizes or visibility change.
    /// </summary>
    public void Layout()
    {
      LayoutManager.Layout();
    }

    protected void SetupGameplayHUD()
    {
      // The container takes the safe-area size. Clearing the layout manager first means a repeated
      // setup replaces the old container instead of adding a second one.
      gameplayHUD = new HUDContainer(LayoutManager.GetSafeSize());
      LayoutManager.ClearElements();
      ConstructGameplayHUD();
      LayoutManager.AddElement(gameplayHUD, new AlignmentConstraints() { AlignmentType = Alignment.Center });
      Layout();
    }

    private void ConstructGameplayHUD()
    {
      // Clearing first lets this rebuild run more than once without duplicating entries.
      gameplayHUD.ClearElements();
      gameplayHUD.AddElement(coinDisplay, new AlignmentConstraints() { AlignmentType = Alignment.TopLeft, VerticalMargin = 0, HorizontalMargin = 0 });
      // Boss coins share the exact top-left slot of the regular coin display.
      gameplayHUD.AddElement(bossCoinDisplay, new AlignmentConstraints() { AlignmentType = Alignment.TopLeft, VerticalMargin = 0, HorizontalMargin = 0 });
      gameplayHUD.AddElement(healthDisplay, new AlignmentConstraints() { AlignmentType = Alignment.TopRight, VerticalMargin = 0, HorizontalMargin = 0 });
      // The grindstone and objective displays sit 16 units below the coin display, so a coin
      // display 40 tall gives a pad of 56. The pad is read only at construction and does not
      // follow later size changes.
      gameplayHUD.AddElement(grindstoneDisplay, new AlignmentConstraints() { AlignmentType = Alignment.TopLeft, VerticalPad = coinDisplay.Size.Y + 16, HorizontalMargin = 0 });
      gameplayHUD.AddElement(objectiveDisplay, new AlignmentConstraints() { AlignmentType = Alignment.TopLeft, VerticalPad = coinDisplay.Size.Y + 16, HorizontalMargin = 0 });
      // Only the zone display may extend past the safe area. It is centred along the bottom edge.
      gameplayHUD.AddElement(zoneDisplay, new AlignmentConstraints() { AlignmentType = Alignment.BottomCenter, HorizontalMargin = 0, AllowOutsideSafeArea = true });
      gameplayHUD.AddElement(loadingDisplay, new AlignmentConstraints() { AlignmentType = Alignment.Center });
    }

    /// <summary>
    /// Overrides the base drawing so ShowHUD can suppress the whole screen-space HUD at once.
    /// </summary>
    public override void DrawScreenSpace(GameTime gameTime, SpriteBatch spriteBatch)
    {
      if (ShowHUD)
      {
        base.DrawScreenSpace(gameTime, spriteBatch);
      }
    }
  }
}
