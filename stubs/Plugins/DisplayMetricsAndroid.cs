// Stand-in for the Android display-metrics plugin. No device is queried: DensityDPI is 0 (unknown)
// unless the host sets it.

/// <summary>
/// Screen density of the device.
/// </summary>
public static class DisplayMetricsAndroid
{
	/// <summary>Dots per inch; 0 when unknown. A float, so DensityDPI / 160 keeps its fraction.</summary>
	public static float DensityDPI;
}
