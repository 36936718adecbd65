/// <summary>
/// Identifies a target app store with fixed integer codes zero through two.
/// </summary>
public enum AndroidMarket
{
    GOOGLE_PLAY = 0,
    AMAZON = 1,
    APPLE = 2,
}
