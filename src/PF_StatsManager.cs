using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Collects the match stats. Each stat is logged for a team slot (0 or 1) or, with slot -1, for the
/// whole game. GetStat reads the totals of the match so far; CurrentRound holds what was logged
/// since the last PrepareRound, per player.
/// </summary>
public class PF_StatsManager : MonoBehaviour {

	public enum StatKey {
		HITS_SCORED,
		ATTACK,
		SUPER_ATTACK,
		HYPE_ACTIVATED,
		SWAPS,
		WAVE_BLOCKS_SENT,
		GROUND_COVERED,
		BARRIER_LAYERS_FORMED,
		WAVES_PARRIED,
		ATTACK_INTERRUPTED,
		BIGGEST_WAVE,
		TIME_IN_DANGERZONE,
		SHIELD_TIME,
		GAME_DURATION,
		ROUNDS_PLAYED,
		WAVES_CRASHED,
		SCORE
	}

	/// <summary>
	/// The stats logged in one round: the game-wide ones and each player's (a player gets what is
	/// logged for its team).
	/// </summary>
	public class RoundStats {
		public PF_PlayerStats gameStats = new PF_PlayerStats();
		public PF_PlayerStats[] playerStats;
	}

	public static PF_StatsManager instance;

	public static RoundStats CurrentRound { get { return currentRound; } }
	private static RoundStats currentRound;

	private static PF_Character[] players;

	//Match totals by slot; -1 is the game-wide slot
	private static Dictionary<int, PF_PlayerStats> totals = new Dictionary<int, PF_PlayerStats>();

	//Stats counted in seconds; all others not listed here are whole numbers
	private static readonly StatKey[] timeStats = new StatKey[] {
		StatKey.TIME_IN_DANGERZONE,
		StatKey.SHIELD_TIME,
		StatKey.GAME_DURATION
	};

	//Stats that keep the largest value logged instead of a sum
	private static readonly StatKey[] bestStats = new StatKey[] {
		StatKey.BIGGEST_WAVE
	};

	private const string HIGH_SCORE_KEY = "HighScore";

	private Dictionary<StatKey, string> displayNames = new Dictionary<StatKey, string> {
		{ StatKey.HITS_SCORED, "Hits Scored" },
		{ StatKey.ATTACK, "Attacks" },
		{ StatKey.SUPER_ATTACK, "Special Attacks" },
		{ StatKey.HYPE_ACTIVATED, "Hype Activated" },
		{ StatKey.SWAPS, "Swaps" },
		{ StatKey.WAVE_BLOCKS_SENT, "Blocks Sent" },
		{ StatKey.GROUND_COVERED, "Ground Covered" },
		{ StatKey.BARRIER_LAYERS_FORMED, "Barrier Layers Formed" },
		{ StatKey.WAVES_PARRIED, "Waves Parried" },
		{ StatKey.ATTACK_INTERRUPTED, "Attacks Interrupted" },
		{ StatKey.BIGGEST_WAVE, "Biggest Wave" },
		{ StatKey.TIME_IN_DANGERZONE, "Time In Danger" },
		{ StatKey.SHIELD_TIME, "Shield Time" },
		{ StatKey.GAME_DURATION, "Game Time" },
		{ StatKey.ROUNDS_PLAYED, "Rounds Played" },
		{ StatKey.WAVES_CRASHED, "Waves Crashed" },
		{ StatKey.SCORE, "Score" }
	};

	/// <summary>
	/// English names; a "STAT_" + key term in the localization data replaces them on screen.
	/// </summary>
	public IDictionary<StatKey, string> DisplayNames { get { return displayNames; } }

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Starts a new match for these players: every total goes back to zero.
	/// </summary>
	public void Setup (PF_Character[] matchPlayers) {
		players = matchPlayers;
		totals.Clear();
		currentRound = null;
	}

	/// <summary>
	/// Starts a new round record. The match totals carry on.
	/// </summary>
	public void PrepareRound () {
		currentRound = new RoundStats();
		int count = players == null ? 0 : players.Length;
		currentRound.playerStats = new PF_PlayerStats[count];
		for (int i = 0; i < count; i++) {
			currentRound.playerStats[i] = new PF_PlayerStats(players[i]);
		}
	}

	public System.Type GetStatType (StatKey key) {
		return IsTime(key) ? typeof(float) : typeof(int);
	}

	public bool IsTimeValue (StatKey key) {
		return IsTime(key);
	}

	static bool IsTime (StatKey key) {
		return System.Array.IndexOf(timeStats, key) >= 0;
	}

	public static void LogStatAdditive (StatKey key, int value = 1, int teamSlot = -1) {
		LogStatAdditive(key, (float)value, teamSlot);
	}

	public static void LogStatAdditive (StatKey key, float value, int teamSlot = -1) {
		if (System.Array.IndexOf(bestStats, key) >= 0) {
			LogStat(key, value, teamSlot);
			return;
		}
		GetTotals(teamSlot).Add(key, value);
		foreach (PF_PlayerStats stats in GetRoundStats(teamSlot)) {
			stats.Add(key, value);
		}
	}

	/// <summary>
	/// Overwrites the stat, or for a best-of stat keeps the larger value.
	/// </summary>
	public static void LogStat (StatKey key, int value, int teamSlot = -1) {
		LogStat(key, (float)value, teamSlot);
	}

	public static void LogStat (StatKey key, float value, int teamSlot = -1) {
		bool best = System.Array.IndexOf(bestStats, key) >= 0;
		PF_PlayerStats matchStats = GetTotals(teamSlot);
		if (!best || value > matchStats.Get(key)) {
			matchStats.Set(key, value);
		}
		foreach (PF_PlayerStats stats in GetRoundStats(teamSlot)) {
			if (!best || value > stats.Get(key)) {
				stats.Set(key, value);
			}
		}
	}

	/// <summary>
	/// The match total of a stat for a team slot, or game-wide with -1. Int stats come back as whole
	/// numbers; a stat never logged is zero.
	/// </summary>
	public static T GetStat<T> (StatKey key, int teamSlot = -1) {
		float value = GetTotals(teamSlot).Get(key);
		object typed = IsTime(key) ? (object)value : (object)(int)value;
		return (T)System.Convert.ChangeType(typed, typeof(T));
	}

	/// <summary>
	/// Ends the match's bookkeeping: CurrentRound now holds the totals of the whole match, each
	/// player with its team's, for the end-of-game screen.
	/// </summary>
	public static void GenerateFinalStats () {
		RoundStats final = new RoundStats();
		final.gameStats = GetTotals(-1).Copy(null);
		int count = players == null ? 0 : players.Length;
		final.playerStats = new PF_PlayerStats[count];
		for (int i = 0; i < count; i++) {
			final.playerStats[i] = GetTotals(players[i].TeamSlot).Copy(players[i]);
		}
		currentRound = final;
	}

	/// <summary>
	/// Saves score as the best for the mode (modeKey, e.g. "ENDLESS") if it beats the saved one, and
	/// says whether it did.
	/// </summary>
	public static bool UpdateHighScore (PF_Character player, string modeKey, int score) {
		string key = HIGH_SCORE_KEY + modeKey;
		if (score <= PlayerPrefs.GetInt(key, 0)) {
			return false;
		}
		PlayerPrefs.SetInt(key, score);
		return true;
	}

	static PF_PlayerStats GetTotals (int slot) {
		PF_PlayerStats stats;
		if (!totals.TryGetValue(slot, out stats)) {
			stats = new PF_PlayerStats();
			totals[slot] = stats;
		}
		return stats;
	}

	/// <summary>
	/// The round records a log goes to: the game's for slot -1, otherwise each player on that team.
	/// Nothing before the first PrepareRound.
	/// </summary>
	static List<PF_PlayerStats> GetRoundStats (int slot) {
		List<PF_PlayerStats> list = new List<PF_PlayerStats>();
		if (currentRound == null) {
			return list;
		}
		if (slot < 0) {
			list.Add(currentRound.gameStats);
			return list;
		}
		foreach (PF_PlayerStats stats in currentRound.playerStats) {
			if (stats.player != null && stats.player.TeamSlot == slot) {
				list.Add(stats);
			}
		}
		return list;
	}
}
