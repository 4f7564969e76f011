using System.Collections.Generic;
using GameStateManagement;
using Steam;

namespace DLCLib
{
    /// <summary>
    /// The game's calls to Steam: achievements and the completion-time leaderboards, whose entries
    /// carry coins, DLC purchased and awardments as details. The Steam stand-in answers every
    /// request at once, so no request is ever in progress.
    /// </summary>
    public static class SteamUtil
    {
        public enum LeaderboardRequestType
        {
            Global,
            GlobalAroundUser,
            Friends
        }

        private static string leaderboard;
        private static bool leaderboardFound;
        private static List<LeaderboardEntry> entries;
        private static bool overlayWasActive;

        public static bool IsActive
        {
            get { return SteamClient.IsRunning; }
        }

        public static void Init()
        {
            SteamClient.Start();
        }

        public static void Shutdown()
        {
            SteamClient.Stop();
        }

        /// <summary>
        /// Requests are answered at once, so no callbacks wait.
        /// </summary>
        public static void RunCallbacks()
        {
        }

        /// <summary>
        /// Once the overlay closes, the mouse visibility is applied again.
        /// </summary>
        public static void CheckOverlayAndReenableMouse()
        {
            bool overlayActive = IsActive && SteamClient.IsOverlayActive;
            if (overlayWasActive && !overlayActive)
            {
                ScreenManager.Instance.SetMouseVisibility(ScreenManager.Instance.Game.IsMouseVisible);
            }
            overlayWasActive = overlayActive;
        }

        public static bool SetAchievement(string name)
        {
            return SteamClient.SetAchievement(name);
        }

        public static bool ClearAchievement(string name)
        {
            return SteamClient.ClearAchievement(name);
        }

        public static bool StoreStats()
        {
            return SteamClient.StoreStats();
        }

        /// <summary>
        /// Selects the leaderboard for the downloads and uploads that follow. False when Steam is
        /// not running.
        /// </summary>
        public static bool FindLeaderboard(string name)
        {
            leaderboard = name;
            leaderboardFound = SteamClient.FindLeaderboard(name);
            return IsActive;
        }

        public static bool Leaderboards_FindLeaderboardInProgress()
        {
            return false;
        }

        public static bool Leaderboards_FindLeaderboardError()
        {
            return !leaderboardFound;
        }

        public static bool Leaderboards_ValidLeaderboardFound()
        {
            return leaderboardFound;
        }

        /// <summary>
        /// Global gets ten ranks from startIndex; around the user, five ranks centred on the user,
        /// moved on by startIndex - 1; friends, the user's own entry.
        /// </summary>
        public static bool DownloadScores(LeaderboardRequestType requestType, int startIndex)
        {
            switch (requestType)
            {
                case LeaderboardRequestType.GlobalAroundUser:
                    entries = SteamClient.DownloadScores(leaderboard, ScoreRange.AroundUser, startIndex - 3, startIndex + 1);
                    break;
                case LeaderboardRequestType.Friends:
                    entries = SteamClient.DownloadScores(leaderboard, ScoreRange.Friends, 0, 0);
                    break;
                default:
                    entries = SteamClient.DownloadScores(leaderboard, ScoreRange.Global, startIndex, startIndex + 9);
                    break;
            }
            return entries != null;
        }

        public static bool Leaderboards_DownloadScoresInProgress()
        {
            return false;
        }

        public static bool Leaderboards_DownloadScoresError()
        {
            return entries == null;
        }

        public static int Leaderboards_GetNumEntries()
        {
            return entries.Count;
        }

        public static int Leaderboards_GetTotalEntryCount()
        {
            return SteamClient.GetEntryCount(leaderboard);
        }

        public static int LB_GetEntry_Rank(int index)
        {
            return entries[index].Rank;
        }

        public static string LB_GetEntry_Name(int index)
        {
            return entries[index].Name;
        }

        public static int LB_GetEntry_Time(int index)
        {
            return entries[index].Score;
        }

        public static int LB_GetEntry_Coins(int index)
        {
            return entries[index].Details[0];
        }

        public static int LB_GetEntry_DLC_Purchased(int index)
        {
            return entries[index].Details[1];
        }

        public static int LB_GetEntry_Awardments(int index)
        {
            return entries[index].Details[2];
        }

        /// <summary>
        /// Uploads to the leaderboard found last; the time in milliseconds is the score.
        /// </summary>
        public static bool UploadScore(int ms, int coins, int dlc, int awardments)
        {
            return SteamClient.UploadScore(leaderboard, ms, coins, dlc, awardments);
        }
    }
}
