/// <summary>
/// Selects a leaderboard time window: today, the week, or all time.
/// </summary>
public enum GameCenterLeaderboardTimeScope
{
    Today = 0,
    Week = 1,
    AllTime = 2,
}
