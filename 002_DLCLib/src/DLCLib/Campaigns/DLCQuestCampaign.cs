/*
 * Builds on the base campaign. A new game opens with the "intro" cutscene, map loads add a
 * grindstone, and the HUD tracks the grindstone's progress. A finish within 30 minutes counts as
 * cosmic time.
 */
using System;
using Core;
using DLCLib.HUD;
using DLCLib.Scripts;
using DLCLib.World.Props;

namespace DLCLib.Campaigns
{
	/// <summary>
	/// The first campaign ("dlcquest"): a new game opens with the "intro" cutscene; the
	/// blacksmith's grindstone stands at the "grindstone" locator.
	/// </summary>
	public class DLCQuestCampaign : Campaign
	{
		public override string RootFolder
		{
			get { return "dlcquest"; }
		}

		public override bool SpawnOnlyAtCheckpoint
		{
			get { return false; }
		}

		public override void OnNewGame()
		{
			base.OnNewGame();
			// The base method starts the run timer first, so the timer is already running while
			// the intro plays.
			Singleton<SceneManager>.Instance.CurrentScene.NISManager.Play("intro", Intro.OnIntroNISComplete);
		}

		public override void OnMapLoad()
		{
			base.OnMapLoad();

			Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
			// Kept on the scene so that AttachHUDEventHandlers can subscribe to it.
			scene.Grindstone = new Grindstone(scene.LocatorManager.GetPosition("grindstone"));
			scene.Grindstone.LoadContent();
			scene.AddToScene(scene.Grindstone);
		}

		public override void AttachHUDEventHandlers(DLCHUDManager hudManager)
		{
			base.AttachHUDEventHandlers(hudManager);
			// scene.Grindstone is set in OnMapLoad, so this subscription needs OnMapLoad to have
			// run first.
			Singleton<SceneManager>.Instance.CurrentScene.Grindstone.ProgressChanged += hudManager.GrindstoneDisplay.HandleProgressChanged;
		}

		public override TimeSpan GetCosmicTime()
		{
			return TimeSpan.FromMinutes(30);
		}
	}
}
