// Stand-in for the Steam client and its servers (achievements and leaderboards), a host these
// machines lack. One local user, no friends and no overlay; every request is answered at once.
// Stored achievements and uploaded scores live in Steam/stats.json under the save folder of
// EasyStorage (DLCGAME_SAVE_DIR, else the default), so they last from one run to the next.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using EasyStorage;

namespace Steam
{
	public enum ScoreRange
	{
		Global,
		AroundUser,
		Friends
	}

	public class LeaderboardEntry
	{
		public int Rank { get; set; }
		public string Name { get; set; }
		public int Score { get; set; }
		public int[] Details { get; set; }
	}

	public static class SteamClient
	{
		private class StatsFile
		{
			public List<string> Achievements { get; set; } = new List<string>();
			public Dictionary<string, List<LeaderboardEntry>> Leaderboards { get; set; } = new Dictionary<string, List<LeaderboardEntry>>();
		}

		/// <summary>
		/// Achievements set or cleared since the last StoreStats.
		/// </summary>
		private static readonly Dictionary<string, bool> pending = new Dictionary<string, bool>();

		public static bool IsRunning { get; private set; }

		public static string UserName
		{
			get { return Environment.UserName; }
		}

		public static bool IsOverlayActive
		{
			get { return false; }
		}

		public static bool Start()
		{
			IsRunning = true;
			return true;
		}

		/// <summary>
		/// Achievements not yet stored are dropped.
		/// </summary>
		public static void Stop()
		{
			pending.Clear();
			IsRunning = false;
		}

		public static bool SetAchievement(string name)
		{
			return Mark(name, true);
		}

		public static bool ClearAchievement(string name)
		{
			return Mark(name, false);
		}

		/// <summary>
		/// True when set, whether stored yet or not.
		/// </summary>
		public static bool IsAchieved(string name)
		{
			bool achieved;
			if (pending.TryGetValue(name, out achieved))
			{
				return achieved;
			}
			return Read().Achievements.Contains(name);
		}

		/// <summary>
		/// Writes the achievements set or cleared since the last call.
		/// </summary>
		public static bool StoreStats()
		{
			if (!IsRunning)
			{
				return false;
			}
			StatsFile file = Read();
			foreach (KeyValuePair<string, bool> change in pending)
			{
				file.Achievements.Remove(change.Key);
				if (change.Value)
				{
					file.Achievements.Add(change.Key);
				}
			}
			Write(file);
			pending.Clear();
			return true;
		}

		/// <summary>
		/// Every non-empty name is a leaderboard; it starts empty.
		/// </summary>
		public static bool FindLeaderboard(string name)
		{
			return IsRunning && !String.IsNullOrEmpty(name);
		}

		/// <summary>
		/// Scores are times: the lowest ranks first. The user keeps one entry per board, replaced
		/// only by a lower score; an upload that is not lower still succeeds.
		/// </summary>
		public static bool UploadScore(string board, int score, params int[] details)
		{
			if (!FindLeaderboard(board))
			{
				return false;
			}
			StatsFile file = Read();
			List<LeaderboardEntry> entries;
			if (!file.Leaderboards.TryGetValue(board, out entries))
			{
				entries = new List<LeaderboardEntry>();
				file.Leaderboards[board] = entries;
			}
			LeaderboardEntry mine = entries.Find(entry => entry.Name == UserName);
			if (mine == null)
			{
				entries.Add(new LeaderboardEntry { Name = UserName, Score = score, Details = details });
			}
			else if (score < mine.Score)
			{
				mine.Score = score;
				mine.Details = details;
			}
			Write(file);
			return true;
		}

		public static int GetEntryCount(string board)
		{
			return Ranked(board).Count;
		}

		/// <summary>
		/// Global: ranks first to last (1-based). AroundUser: first and last are offsets from the
		/// user's rank (e.g. -2, 2); nothing when the user has no score. Friends: the user's own
		/// entry (there are no friends); first and last are ignored. Null when not running or
		/// the name is empty.
		/// </summary>
		public static List<LeaderboardEntry> DownloadScores(string board, ScoreRange range, int first, int last)
		{
			if (!FindLeaderboard(board))
			{
				return null;
			}
			List<LeaderboardEntry> ranked = Ranked(board);
			int userRank = ranked.FindIndex(entry => entry.Name == UserName) + 1;
			if (range == ScoreRange.Friends)
			{
				first = last = userRank;
			}
			else if (range == ScoreRange.AroundUser)
			{
				if (userRank == 0)
				{
					return new List<LeaderboardEntry>();
				}
				first += userRank;
				last += userRank;
			}
			first = Math.Max(first, 1);
			last = Math.Min(last, ranked.Count);
			return first > last ? new List<LeaderboardEntry>() : ranked.GetRange(first - 1, last - first + 1);
		}

		private static bool Mark(string name, bool achieved)
		{
			if (!IsRunning || String.IsNullOrEmpty(name))
			{
				return false;
			}
			pending[name] = achieved;
			return true;
		}

		private static List<LeaderboardEntry> Ranked(string board)
		{
			List<LeaderboardEntry> entries;
			if (!Read().Leaderboards.TryGetValue(board ?? String.Empty, out entries))
			{
				return new List<LeaderboardEntry>();
			}
			entries.Sort((a, b) => a.Score.CompareTo(b.Score));
			for (int i = 0; i < entries.Count; i++)
			{
				entries[i].Rank = i + 1;
			}
			return entries;
		}

		private static string FilePath
		{
			get { return Path.Combine(SaveDevice.RootFolder, "Steam", "stats.json"); }
		}

		private static StatsFile Read()
		{
			return File.Exists(FilePath) ? JsonSerializer.Deserialize<StatsFile>(File.ReadAllText(FilePath)) : new StatsFile();
		}

		private static void Write(StatsFile file)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
		}
	}
}
