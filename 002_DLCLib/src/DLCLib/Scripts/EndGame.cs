/*
 * Static handlers for three game endings: fake, good and bad. Each ending plays its own
 * credits-walk sequence through the scene's NIS manager and opens a credits screen at the same
 * time. When the walk finishes, its callback teleports the player to the after-ending locator,
 * saves, opens the main menu, starts a new game and plays main-menu music. The fake ending also
 * unlocks the "realending" pack and gives an award. The good ending gives its award, stops the
 * stopwatch and shows the stats screen, while the fake and bad endings restart the stopwatch
 * instead.
 */
using Awardments;
using DLCLib.Audio;
using DLCLib.DLC;
using DLCLib.Save;
using DLCLib.Screens;
using GameStateManagement;
using Microsoft.Xna.Framework;

namespace DLCLib.Scripts
{
    public class EndGame
    {
        public static void TeleportPlayerAndSave()
        {
            Vector2 point = Vector2.Zero;
            SceneManager.Instance.CurrentScene.LocatorManager.GetPosition("loc_afterending_player", out point);
            // The teleport happens before SaveGameData so the saved state holds the after-ending
            // position.
            SceneManager.Instance.CurrentScene.Player.Teleport(point);
            DLCSaveManager.Instance.SaveGameData();
        }

        public static void OnCreditsWalkComplete(bool showStatsScreen)
        {
            // The main menu is added before the stats screen, so the stats screen sits on top when
            // it is shown.
            DLCScreenManager.Instance.AddScreen(new MainMenuScreen(false), DLCScreenManager.Instance.GetControllingPlayer());
            if (showStatsScreen) DLCScreenManager.Instance.AddScreen(new StatsScreen(), DLCScreenManager.Instance.GetControllingPlayer());
            DLCScreenManager.Instance.StartNewGame();
            DLCLib.Audio.MusicPlayer.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.MainMenu);
        }

        private static void RollCredits()
        {
            ScreenManager.Instance.AddScreen(new CreditsScreen(true), ScreenManager.Instance.GetControllingPlayer());
        }

        public static void OnFakeEndingComplete()
        {
            // Play only registers the completion callback, so the credits screen rolls during the
            // walk and the follow-up runs when the walk ends.
            SceneManager.Instance.CurrentScene.NISManager.Play("credits_walk_nobody", OnFakeEndingCreditsComplete);
            RollCredits();
            DLCManager.Instance.UnlockPack("realending");
            AwardmentManager.Instance.Award("fakeending");
        }

        public static void OnFakeEndingCreditsComplete()
        {
            TeleportPlayerAndSave();
            OnCreditsWalkComplete(false);
            StopwatchComponent.Instance.Start();
        }

        public static void OnGoodEndingComplete()
        {
            SceneManager.Instance.CurrentScene.NISManager.Play("credits_walk_horse", OnGoodEndingCreditsComplete);
            RollCredits();
        }

        public static void OnGoodEndingCreditsComplete()
        {
            AwardmentManager.Instance.Award("goodending");
            // Unlike the other endings, this one stops the stopwatch rather than starting it after
            // returning to the menu.
            StopwatchComponent.Instance.Stop();
            TeleportPlayerAndSave();
            OnCreditsWalkComplete(true);
        }

        public static void OnBadEndingComplete()
        {
            SceneManager.Instance.CurrentScene.NISManager.Play("credits_walk_badguy", OnBadEndingCreditsComplete);
            RollCredits();
        }

        public static void OnBadEndingCreditsComplete()
        {
            TeleportPlayerAndSave();
            OnCreditsWalkComplete(false);
            StopwatchComponent.Instance.Start();
        }
    }
}
