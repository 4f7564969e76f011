using System.Collections.Generic;
using System.IO;
using Core;
using SpriteSheetRuntime;

namespace DLCLib.Render
{
	/// <summary>
	/// The sprite sheets the world is drawn from, loaded once per scene; animation data names them
	/// by their asset name under "texture".
	/// </summary>
	public class AssetManager
	{
		protected Dictionary<string, SpriteSheet> spriteSheets;

		public SpriteSheet BaseCharacterSpriteSheet { get; protected set; }
		public SpriteSheet BaseObjectSpriteSheet { get; protected set; }
		public SpriteSheet CampaignObjectSpriteSheet { get; protected set; }
		public SpriteSheet DLCSpriteSheet { get; protected set; }

		public void LoadContent()
		{
			spriteSheets = new Dictionary<string, SpriteSheet>();
			BaseCharacterSpriteSheet = LoadSpriteSheet("baseCharacterSpriteSheet");
			BaseObjectSpriteSheet = LoadSpriteSheet("baseObjectSpriteSheet");
			CampaignObjectSpriteSheet = LoadSpriteSheet("campaignObjectSpriteSheet");
			DLCSpriteSheet = LoadSpriteSheet("dlcSpriteSheet");
		}

		/// <summary>
		/// An unknown name throws KeyNotFoundException.
		/// </summary>
		public SpriteSheet GetSpriteSheetByName(string name)
		{
			return spriteSheets[name];
		}

		protected SpriteSheet LoadSpriteSheet(string name)
		{
			SpriteSheet spriteSheet = Singleton<DLCContentManager>.Instance.Load<SpriteSheet>(Path.Combine("texture", name));
			spriteSheets.Add(name, spriteSheet);
			return spriteSheet;
		}
	}
}
