// Stand-in for the cloud key-value binding plugin. The cloud service is not rebuilt: it is never
// available and nothing is synchronized.

/// <summary>
/// Cloud storage access. Not available.
/// </summary>
public static class iCloudBinding
{
	public static bool isiCloudAvailable()
	{
		return false;
	}

	/// <summary>Nothing to synchronize with: always false.</summary>
	public static bool synchronize()
	{
		return false;
	}
}
