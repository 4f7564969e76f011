// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox Live sign-in, marketplace and trial),
// which MonoGame does not have. Nobody is signed in, the game is always a trial that has not been
// paid for, and the marketplace sells nothing. Only a test may change the trial state.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
	public enum MessageBoxIcon
	{
		None,
		Error,
		Warning,
		Alert
	}

	public static class Guide
	{
		private static bool isTrialMode = true;

		/// <summary>
		/// Always a trial, unpaid. The setter is for tests only.
		/// </summary>
		public static bool IsTrialMode
		{
			get { return isTrialMode; }
			internal set { isTrialMode = value; }
		}

		/// <summary>
		/// There is no Live overlay, so it is never showing.
		/// </summary>
		public static bool IsVisible
		{
			get { return false; }
		}

		/// <summary>
		/// There is no marketplace: nothing is shown and nothing is bought.
		/// </summary>
		public static void ShowMarketplace(PlayerIndex player)
		{
		}

		/// <summary>
		/// There is no Live message box: nothing is shown and the callback never runs.
		/// </summary>
		public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
		{
			return null;
		}
	}

	public class Gamer
	{
		private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

		/// <summary>
		/// Nobody signs in to Live here, so this stays empty.
		/// </summary>
		public static SignedInGamerCollection SignedInGamers
		{
			get { return signedInGamers; }
		}

		public string Gamertag { get; protected set; }
	}

	public class GamerPrivileges
	{
		public bool AllowPurchaseContent { get { return false; } }
	}

	public class SignedInGamer : Gamer
	{
		private readonly GamerPrivileges privileges = new GamerPrivileges();

		public bool IsSignedInToLive { get { return false; } }

		public GamerPrivileges Privileges { get { return privileges; } }
	}

	public class SignedInGamerCollection
	{
		public int Count { get { return 0; } }

		/// <summary>
		/// No gamer is signed in on any controller.
		/// </summary>
		public SignedInGamer this[PlayerIndex index]
		{
			get { return null; }
		}
	}
}
