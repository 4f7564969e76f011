/*
 * Starts the game from the command line. Main turns arguments of the form -name=value into a new
 * OverrideSettings, stores it on the game, and then runs the game. Each argument is tried against
 * all three keys, and an argument that matches none of them is ignored. Key matching is
 * case-sensitive.
 */
using System;
using Microsoft.Xna.Framework;

namespace DLCGame
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the game.
        /// </summary>
        static void Main(string[] args)
        {
            using (DLCGame game = new DLCGame())
            {
                // This must come before game.Run, because Run triggers Initialize, which reads
                // OverrideSettings to set up logging, window mode and resolution.
                ParseParameters(args, game);
                DLCLib.SteamUtil.Init();
                game.Run();
            }
        }

        public static void ParseParameters(string[] args, DLCGame game)
        {
            OverrideSettings settings = new OverrideSettings();
            // Later arguments overwrite earlier ones, so "-window=true -window=false" ends in
            // fullscreen.
            foreach (string arg in args)
            {
                bool isWindowed = false;
                // Only values bool.TryParse accepts count here. "-window=false" forces fullscreen,
                // and a bad value such as "-window=yes" leaves both flags unchanged.
                if (ParseBool("window", arg, out isWindowed))
                {
                    settings.ForceWindowedMode = isWindowed;
                    settings.ForceFullscreenMode = !isWindowed;
                }

                Point mode = new Point();
                if (ParsePoint("resolution", arg, out mode))
                {
                    settings.ForceResolution = true;
                    settings.ForceResolutionMode = mode;
                }

                string filename;
                if (ParseString("log", arg, out filename))
                {
                    settings.LogToFile = true;
                    settings.LogFilename = filename;
                }
            }

            game.OverrideSettings = settings;
        }

        private static bool ParseBool(string parameterName, string arg, out bool result)
        {
            bool parsed = false;
            result = false;

            string key = '-' + parameterName + '=';
            if (arg.StartsWith(key))
            {
                string value = arg.Substring(key.Length);
                parsed = bool.TryParse(value, out result);
            }

            return parsed;
        }

        private static bool ParseString(string parameterName, string arg, out string result)
        {
            bool parsed = false;
            result = String.Empty;

            string key = '-' + parameterName + '=';
            if (arg.StartsWith(key))
            {
                result = arg.Substring(key.Length);

                // Must not be empty for success
                parsed = !String.IsNullOrEmpty(result);
            }

            return parsed;
        }

        private static bool ParsePoint(string parameterName, string arg, out Point result)
        {
            bool parsed = false;
            result = Point.Zero;

            string key = '-' + parameterName + '=';
            if (arg.StartsWith(key))
            {
                string value = arg.Substring(key.Length);
                string[] split = value.Split(new char[]{','});

                int x = 0;
                int y = 0;

                // "-resolution=1280,720" gives (1280,720). "-resolution=1280" fails because y is
                // missing. In "1280,720,5" the third part is ignored.
                bool gotX = Int32.TryParse(split[0], out x);
                bool gotY = split.Length > 1 && Int32.TryParse(split[1], out y);

                parsed = gotX && gotY;
                result = new Point(x, y);
            }

            return parsed;
        }
    }
}
