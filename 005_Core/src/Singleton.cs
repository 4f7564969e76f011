#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Core
{
	/// <summary>
	/// A base class for all singletons
	/// </summary>
	public abstract class Singleton<T> where T : class, new()
	{
		#region Fields

		private static T instance = null;
		private static readonly object lockObj = new object();

		#endregion

		#region Properties

		/// <summary>
		/// Retrieves an instance of the object
		/// </summary>
		public static T Instance
		{
			get
			{
				// The lock makes sure only one instance is created even when several threads ask
				// at once. Every read takes the lock, not just the first one.
				lock(lockObj)
				{
					// The new() constraint requires a public parameterless constructor, so T can
					// also be constructed outside Instance.
					return instance ?? (instance = new T());
				}
			}
		}
		#endregion
	}
}
