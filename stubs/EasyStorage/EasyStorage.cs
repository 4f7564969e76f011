// Small working replacement for the EasyStorage library (storage devices of the Xbox era), which
// no registry serves. A device is a folder on disk: each container is a subfolder and each file a
// real file. The folder is the DLCGAME_SAVE_DIR environment variable, or SaveRoot, or else
// "DLCGame" under the user's local application data folder.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
	public enum SaveDeviceEventResponse
	{
		Prompt,
		Force,
		Noop
	}

	public class SaveDeviceEventArgs : EventArgs
	{
		public SaveDeviceEventResponse Response { get; set; }
	}

	public abstract class SaveDevice
	{
		/// <summary>
		/// Where the files go when DLCGAME_SAVE_DIR is not set; null takes the default folder.
		/// </summary>
		public static string SaveRoot { get; set; }

		protected bool promptPending;

		public bool IsReady { get; protected set; }

		public static string RootFolder
		{
			get
			{
				string root = Environment.GetEnvironmentVariable("DLCGAME_SAVE_DIR");
				if (String.IsNullOrEmpty(root))
				{
					root = SaveRoot;
				}
				if (String.IsNullOrEmpty(root))
				{
					root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "DLCGame");
				}
				return root;
			}
		}

		/// <summary>
		/// Asks for a device; the folder is chosen at the next Update.
		/// </summary>
		public void PromptForDevice()
		{
			promptPending = true;
		}

		public virtual void Update(GameTime gameTime)
		{
			if (promptPending)
			{
				promptPending = false;
				Directory.CreateDirectory(RootFolder);
				IsReady = true;
			}
		}

		public void Save(string containerName, string fileName, Action<Stream> saveAction)
		{
			string path = GetPath(containerName, fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// Written beside the file first, so a failed save leaves the old file whole.
			string temp = path + ".tmp";
			using (FileStream stream = new FileStream(temp, FileMode.Create, FileAccess.Write))
			{
				saveAction(stream);
			}
			File.Move(temp, path, true);
		}

		public void Load(string containerName, string fileName, Action<Stream> loadAction)
		{
			using (FileStream stream = new FileStream(GetPath(containerName, fileName), FileMode.Open, FileAccess.Read))
			{
				loadAction(stream);
			}
		}

		public bool FileExists(string containerName, string fileName)
		{
			return File.Exists(GetPath(containerName, fileName));
		}

		public void Delete(string containerName, string fileName)
		{
			File.Delete(GetPath(containerName, fileName));
		}

		protected string GetPath(string containerName, string fileName)
		{
			if (!IsReady)
			{
				throw new InvalidOperationException("The save device is not ready.");
			}
			return Path.Combine(RootFolder, containerName, fileName);
		}
	}

	/// <summary>
	/// One device shared by every player. There is no selector and no device to pull out: the
	/// selection counts as cancelled only when the folder cannot be made, and DeviceDisconnected
	/// is never raised.
	/// </summary>
	public class SharedSaveDevice : SaveDevice
	{
		public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
		public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;

		public override void Update(GameTime gameTime)
		{
			try
			{
				base.Update(gameTime);
			}
			catch (Exception e)
			{
				Console.WriteLine("Save folder unavailable: " + e.Message);
				if (DeviceSelectorCanceled != null)
				{
					DeviceSelectorCanceled(this, new SaveDeviceEventArgs { Response = SaveDeviceEventResponse.Noop });
				}
			}
		}
	}
}
