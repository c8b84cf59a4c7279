/// <summary>
/// Static holder of const leaderboard identifier strings: twelve survival entries, each suffixed
/// with a stage name, and one CP entry.
/// </summary>
public static class GPGSIds
{
	/// <summary>
	/// Being const, these strings are inlined into calling code at compile time, so changing one
	/// needs every assembly that uses it rebuilt.
	/// </summary>
	public const string leaderboard_survival_hades = "YOUR_LEADERBOARD_ID_SURVIVAL_HADES";

	public const string leaderboard_survival_ocean = "YOUR_LEADERBOARD_ID_SURVIVAL_OCEAN";

	public const string leaderboard_survival_volcano = "YOUR_LEADERBOARD_ID_SURVIVAL_VOLCANO";

	public const string leaderboard_cp = "YOUR_LEADERBOARD_ID_CP";

	public const string leaderboard_survival_hell = "YOUR_LEADERBOARD_ID_SURVIVAL_HELL";

	public const string leaderboard_survival_practice = "YOUR_LEADERBOARD_ID_SURVIVAL_PRACTICE";

	public const string leaderboard_survival_arena = "YOUR_LEADERBOARD_ID_SURVIVAL_ARENA";

	public const string leaderboard_survival_prairie = "YOUR_LEADERBOARD_ID_SURVIVAL_PRAIRIE";

	public const string leaderboard_survival_forest = "YOUR_LEADERBOARD_ID_SURVIVAL_FOREST";

	public const string leaderboard_survival_heaven = "YOUR_LEADERBOARD_ID_SURVIVAL_HEAVEN";

	public const string leaderboard_survival_remains = "YOUR_LEADERBOARD_ID_SURVIVAL_REMAINS";

	public const string leaderboard_survival_cave = "YOUR_LEADERBOARD_ID_SURVIVAL_CAVE";

	public const string leaderboard_survival_canyon = "YOUR_LEADERBOARD_ID_SURVIVAL_CANYON";
}
