/*
 * Loads a content asset as a list of strings through the given XNA ContentManager and returns that
 * list unchanged.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace DLCLib
{
    public class ContentUtils
    {
        public static List<string> LoadContentManifest( ContentManager content, string fileName )
        {
            List<string> list = content.Load<List<string>>( fileName );
            return list;
        }
    }
}
