// Stand-in for the game-center binding plugin (player sign-in and achievements). The sign-in
// service is not rebuilt: it is never available and no player is signed in. Achievement reports
// are added to the engine's events, so that the game's reporting can be observed.
using System.Globalization;
using UnityEngine;

/// <summary>
/// Player sign-in and achievement reporting. Not available, not signed in.
/// </summary>
public static class GameCenterBinding
{
	/// <summary>Name of the signed-in player: empty, as nobody is signed in.</summary>
	public static string playerAlias()
	{
		return "";
	}

	public static bool isGameCenterAvailable()
	{
		return false;
	}

	public static bool isPlayerAuthenticated()
	{
		return false;
	}

	/// <summary>Asks for sign-in; nobody gets signed in.</summary>
	public static void authenticateLocalPlayer()
	{
	}

	public static void showCompletionBannerForAchievements()
	{
	}

	/// <summary>Records the report as an "achievement ID PERCENT" event.</summary>
	public static void reportAchievement(string id, float percent, bool showBanner)
	{
		Engine.Events.Add("achievement " + id + " " + percent.ToString("0.##", CultureInfo.InvariantCulture));
	}
}
