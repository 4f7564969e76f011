using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Tweaker;

namespace DLCLib
{
    public class ContentUtils
    {
        /// <summary>
        /// Loads the manifest file with list of content files.
        /// content - content manager. it's only used to load the manifest.
        /// </summary>
        public static List<string> LoadContentManifest(ContentManager content, string fileName)
        {
            // The manifest is itself a content asset: a list of asset names loaded through the
            // given manager.
            return content.Load<List<string>>(fileName);
        }
    }
   
}
