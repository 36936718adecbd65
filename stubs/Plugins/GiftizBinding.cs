// Stand-in for the Giftiz reward-service binding plugin. The service is not rebuilt: the button
// state stays Invisible unless set, and button clicks are counted.

/// <summary>
/// Reward-service button state and click reporting.
/// </summary>
public static class GiftizBinding
{
	/// <summary>How the service's button should look.</summary>
	public enum GiftizButtonState
	{
		Invisible,
		Naked,
		Badge,
		Warning
	}

	/// <summary>Current look of the button; Invisible unless set.</summary>
	public static GiftizButtonState giftizButtonState = GiftizButtonState.Invisible;

	/// <summary>Number of buttonClicked calls.</summary>
	public static int clicks;

	public static void buttonClicked()
	{
		clicks++;
	}
}
