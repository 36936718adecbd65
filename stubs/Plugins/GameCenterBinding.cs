// Stand-in for the game-center binding plugin (player sign-in and achievements). The sign-in
// service is not rebuilt: it is never available and no player is signed in. Achievement reports
// are kept in `reported` and added to the engine's events, so that the game's reporting can be observed.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Player sign-in and achievement reporting. Not available, not signed in.
/// </summary>
public static class GameCenterBinding
{
	/// <summary>One call of reportAchievement.</summary>
	public class Achievement
	{
		public string id;
		public float percent;
		public bool showBanner;

		public Achievement(string id, float percent, bool showBanner)
		{
			this.id = id;
			this.percent = percent;
			this.showBanner = showBanner;
		}

		public override string ToString()
		{
			return id + " " + percent + (showBanner ? " banner" : "");
		}
	}

	/// <summary>Every achievement reported, oldest first.</summary>
	public static List<Achievement> reported = new List<Achievement>();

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

	/// <summary>Records the report in `reported` and as an "achievement ID PERCENT" event.</summary>
	public static void reportAchievement(string id, float percent, bool showBanner)
	{
		reported.Add(new Achievement(id, percent, showBanner));
		Engine.Events.Add("achievement " + id + " " + percent.ToString("0.##", CultureInfo.InvariantCulture));
	}
}
