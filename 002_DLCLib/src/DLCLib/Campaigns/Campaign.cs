using System;
using Core;
using DLCLib.DLC;
using DLCLib.HUD;
using DLCLib.Save;

namespace DLCLib.Campaigns
{
	/// <summary>
	/// What sets one campaign apart: its content folder, how a new game starts, and the hooks the
	/// scene calls while it loads and plays.
	/// </summary>
	public abstract class Campaign
	{
		/// <summary>
		/// The campaign's folder under Content/campaigns.
		/// </summary>
		public abstract string RootFolder { get; }

		/// <summary>
		/// True to start every load at the checkpoint rather than at the saved position.
		/// </summary>
		public abstract bool SpawnOnlyAtCheckpoint { get; }

		public virtual void LoadContent()
		{
		}

		/// <summary>
		/// Runs once the new game's scene is loaded; the run timer starts from zero, a time the
		/// stats screen may upload.
		/// </summary>
		public virtual void OnNewGame()
		{
			StopwatchComponent.Instance.IsValidTime = true;
			StopwatchComponent.Instance.Reset(TimeSpan.Zero);
			StopwatchComponent.Instance.Start();
		}

		/// <summary>
		/// Runs once the map is built, before the saved packs are restored: the world starts
		/// unfinished, without the particles and parallax a campaign sells, and packs restored as
		/// bought run their purchase events again.
		/// </summary>
		public virtual void OnMapLoad()
		{
			Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
			scene.Map.AddCollisionFromUnfinishedWorld();
			scene.Map.AddObjectsFromUnfinishedWorld();
			scene.EffectsManager.ParticlesEnabled = DLCManager.Instance.IsPurchased("particles", true);
			scene.Map.ParallaxEnabled = DLCManager.Instance.IsPurchased("parallax", true);
		}

		/// <summary>
		/// saveData is null for a new game.
		/// </summary>
		public virtual void OnSaveDataLoad(SaveData saveData)
		{
		}

		/// <summary>
		/// The player raised its first coin and health events before anyone listened, so the
		/// displays are also given the current values.
		/// </summary>
		public virtual void AttachHUDEventHandlers(DLCHUDManager hudManager)
		{
			Player player = Singleton<SceneManager>.Instance.CurrentScene.Player;
			player.Inventory.CoinChanged += hudManager.CoinDisplay.HandleCoinChanged;
			player.HealthChanged += hudManager.HealthDisplay.HandleHealthChanged;
			player.MaxHealthChanged += hudManager.HealthDisplay.HandleMaxHealthChanged;

			hudManager.CoinDisplay.HandleCoinChanged(player.Inventory.Coins);
			hudManager.HealthDisplay.HandleMaxHealthChanged(player.MaxHealth);
			hudManager.HealthDisplay.HandleHealthChanged(player.Health);
		}

		public virtual void OnPlayerDie(Player player, Entity killer)
		{
		}

		public virtual void OnDLCUnlock()
		{
		}

		/// <summary>
		/// The run time within which a finish earns the whole time share of the rank.
		/// </summary>
		public abstract TimeSpan GetCosmicTime();
	}
}
