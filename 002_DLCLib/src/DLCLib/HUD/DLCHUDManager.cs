/*
 * Builds and owns the game's screen HUD. LoadContent loads the sprite sheet and fonts, creates
 * each display and registers it with the base manager, which loads the displays. It then places
 * them all inside one safe-area-sized container that the alignment layout manager centres. The
 * boss coin, health, grindstone and loading displays start hidden. While ShowHUD is false, the
 * screen-space pass draws nothing. Layout re-runs the layout manager, so positions can be
 * recomputed after sizes change.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HUD;
using System.IO;

namespace DLCLib.HUD
{
	public class DLCHUDManager : HUDManager
	{
		public bool ShowHUD { get; set; }
		public AbstractLayoutManager LayoutManager { get; protected set; }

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

		public CalloutHUD CalloutHUD
		{
			get { return calloutHUD; }
		}

		public DialogDisplay DialogDisplay
		{
			get { return dialogDisplay; }
		}

		public GrindstoneDisplay GrindstoneDisplay
		{
			get { return grindstoneDisplay; }
		}

		public CoinDisplay CoinDisplay
		{
			get { return coinDisplay; }
		}

		public CoinDisplay BossCoinDisplay
		{
			get { return bossCoinDisplay; }
		}

		public ZoneDisplay ZoneDisplay
		{
			get { return zoneDisplay; }
		}

		public ObjectiveListDisplay ObjectiveDisplay
		{
			get { return objectiveDisplay; }
		}

		public HealthDisplay HealthDisplay
		{
			get { return healthDisplay; }
		}

		public LoadingDisplay LoadingDisplay
		{
			get { return loadingDisplay; }
		}


		public DLCHUDManager( Rectangle clientArea, Rectangle safeArea )
			: base()
		{
			LayoutManager = new AlignmentLayoutManager( clientArea, safeArea );
			
			ShowHUD = true;
		}

		public override void LoadContent( Texture2D blankTexture )
		{
			SpriteSheet = Core.Singleton<DLCContentManager>.Instance.Load<SpriteSheetRuntime.SpriteSheet>( System.IO.Path.Combine( "texture", "hudSpriteSheet" ) );
			Font = Core.Singleton<DLCContentManager>.Instance.Load<SpriteFont>( Path.Combine( "font", "hudFont" ) );
			LargeFont = Core.Singleton<DLCContentManager>.Instance.Load<SpriteFont>( Path.Combine( "font", "hudFontLarge" ) );

			// Recreating the list discards any component added before LoadContent, leaving exactly
			// the displays registered below.
			hudComponents = new List<HUDComponent>( MAX_NUM_HUDCOMPONENTS );
			
			// Registration order is the order in which the base manager loads, updates and draws
			// components.
			calloutHUD = new CalloutHUD( this );
			AddComponent( calloutHUD );

			dialogDisplay = new DialogDisplay( this );
			AddComponent( dialogDisplay );

			coinDisplay = new CoinDisplay(this);
			AddComponent( coinDisplay );

			bossCoinDisplay = new CoinDisplay(this);
			bossCoinDisplay.Visible = false;
			AddComponent( bossCoinDisplay );

			healthDisplay = new HealthDisplay( this );
			healthDisplay.Visible = false;
			AddComponent( healthDisplay );

			grindstoneDisplay = new GrindstoneDisplay(this);
			grindstoneDisplay.Visible = false;
			AddComponent(grindstoneDisplay);

			zoneDisplay = new ZoneDisplay(this);
			AddComponent( zoneDisplay );

			objectiveDisplay = new ObjectiveListDisplay(this);
			AddComponent( objectiveDisplay );

			loadingDisplay = new LoadingDisplay(this);
			loadingDisplay.Visible = false;
			AddComponent(loadingDisplay);

			// The base call stores the blank texture and calls LoadContent on every registered
			// component, so it has to follow the registrations. SetupGameplayHUD runs after it and
			// reads coinDisplay.Size.
			base.LoadContent( blankTexture );
			
			SetupGameplayHUD();
		}

		public void Layout()
		{
			LayoutManager.Layout();
		}

		protected void SetupGameplayHUD()
		{
			// The container is sized to the safe size. Clearing the layout manager first means it
			// ends up holding only this one container.
			gameplayHUD = new HUDContainer( LayoutManager.GetSafeSize() );

			LayoutManager.ClearElements();

			ConstructGameplayHUD();

			LayoutManager.AddElement( gameplayHUD, new AlignmentConstraints() { AlignmentType = Alignment.Center } );

			Layout();
		}

		private void ConstructGameplayHUD()
		{
			gameplayHUD.ClearElements();

			gameplayHUD.AddElement( coinDisplay, new AlignmentConstraints() { AlignmentType = Alignment.TopLeft, VerticalMargin = 0, HorizontalMargin = 0 } );
			// The boss coin display sits in the same top-left slot as the coin display.
			gameplayHUD.AddElement( bossCoinDisplay, new AlignmentConstraints() { AlignmentType = Alignment.TopLeft, VerticalMargin = 0, HorizontalMargin = 0 } );
			gameplayHUD.AddElement( healthDisplay, new AlignmentConstraints() { AlignmentType = Alignment.TopRight, VerticalMargin = 0, HorizontalMargin = 0 } );
			// Grindstone and objectives both start one coin-display height plus 16 down from the
			// top left. For example, a 48-tall coin display places them 64 down.
			gameplayHUD.AddElement( grindstoneDisplay, new AlignmentConstraints() { AlignmentType = Alignment.TopLeft, VerticalPad = coinDisplay.Size.Y + 16, HorizontalMargin = 0 } );
			gameplayHUD.AddElement( objectiveDisplay, new AlignmentConstraints() { AlignmentType = Alignment.TopLeft, VerticalPad = coinDisplay.Size.Y + 16, HorizontalMargin = 0 } );
			// Only the zone display is allowed to extend outside the safe area.
			gameplayHUD.AddElement( zoneDisplay, new AlignmentConstraints() { AlignmentType = Alignment.BottomCenter, HorizontalMargin = 0, AllowOutsideSafeArea = true } );
			gameplayHUD.AddElement( loadingDisplay, new AlignmentConstraints() { AlignmentType = Alignment.Center } );
		}

		public override void DrawScreenSpace( GameTime gameTime, SpriteBatch spriteBatch )
		{
			if( ShowHUD )
				base.DrawScreenSpace( gameTime, spriteBatch );
		}
	}
}
