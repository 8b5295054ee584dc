using System.Collections.Generic;

/// <summary>
/// One set of stat values: a player's in a round, a team's or the whole game's. Every value is kept
/// as a float; PF_StatsManager hands int stats back as whole numbers.
/// </summary>
public class PF_PlayerStats {

	/// <summary>
	/// The character these stats belong to; null for a team's or the game's totals.
	/// </summary>
	public PF_Character player;

	private Dictionary<PF_StatsManager.StatKey, float> values = new Dictionary<PF_StatsManager.StatKey, float>();

	public PF_PlayerStats (PF_Character player = null) {
		this.player = player;
	}

	public float Get (PF_StatsManager.StatKey key) {
		float value;
		values.TryGetValue(key, out value);
		return value;
	}

	public void Set (PF_StatsManager.StatKey key, float value) {
		values[key] = value;
	}

	public void Add (PF_StatsManager.StatKey key, float value) {
		values[key] = Get(key) + value;
	}

	public PF_PlayerStats Copy (PF_Character owner) {
		PF_PlayerStats copy = new PF_PlayerStats(owner);
		copy.values = new Dictionary<PF_StatsManager.StatKey, float>(values);
		return copy;
	}
}
