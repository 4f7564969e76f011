/*
 * Looks up the signed-in gamer for the player controlling the screens and returns their gamertag,
 * or a fixed text when none is found.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace ZomLib
{
    public class ScreenUtil
    {
        public static Gamer CurrentGamer
        {
            get
            {
                var controlPlayer = GameStateManagement.ScreenManager.Instance.GetControllingPlayer();
                // Null when no player controls the screens or nobody is signed in.
                if (controlPlayer.HasValue && Gamer.SignedInGamers.Count > 0)
                {
                    return Gamer.SignedInGamers[controlPlayer.Value];
                }
                return null;
            }
        }

        public static string GetGamerName( Gamer gamer )
        {
            if (gamer != null)
            {
                return gamer.Gamertag;
            }
            return "Not Signed In";
        }

        public static string GetCurrentGamerName()
        {
            return GetGamerName(CurrentGamer);
        }

    }
}
