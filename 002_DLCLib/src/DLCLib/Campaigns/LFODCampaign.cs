using System;
using Microsoft.Xna.Framework.Graphics;
using Core;
using Core.Render;
using DLCLib.HUD;
using DLCLib.Save;
using DLCLib.Scripts.LFOD;

namespace DLCLib.Campaigns
{
	/// <summary>
	/// The sequel campaign ("lfod"): health, boss coins, the HD Brown post effect and a boss fight
	/// that ends when the player dies.
	/// </summary>
	public class LFODCampaign : Campaign
	{
		/// <summary>
		/// The post effect the "hdbrown" pack turns on.
		/// </summary>
		public Effect HDBrownEffect { get; protected set; }

		public override string RootFolder
		{
			get { return "lfod"; }
		}

		public override bool SpawnOnlyAtCheckpoint
		{
			get { return true; }
		}

		public override void LoadContent()
		{
			HDBrownEffect = new Effects.HDBrownEffect(Singleton<RenderManager>.Instance.GraphicsDevice);
		}

		public override void OnNewGame()
		{
			base.OnNewGame();
			Intro.OnNewGame();
		}

		/// <summary>
		/// After the fake ending the shopkeeper waits at his holding spot and the store is back.
		/// </summary>
		public override void OnSaveDataLoad(SaveData saveData)
		{
			if (Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(FakeEnding.FAKE_ENDING_COMPLETE_STR))
			{
				FakeEnding.SetupAfterFakeEnding();
			}
		}

		public override void AttachHUDEventHandlers(DLCHUDManager hudManager)
		{
			base.AttachHUDEventHandlers(hudManager);
			Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.BossCoinChanged += hudManager.BossCoinDisplay.HandleCoinChanged;
		}

		/// <summary>
		/// Dying in the boss fight ends it; the fight can be entered again.
		/// </summary>
		public override void OnPlayerDie(Player player, Entity killer)
		{
			if (Singleton<SceneManager>.Instance.CurrentScene.IsBossMode)
			{
				BossFight.StopBossFight();
			}
		}

		public override TimeSpan GetCosmicTime()
		{
			return TimeSpan.FromMinutes(40);
		}
	}
}
