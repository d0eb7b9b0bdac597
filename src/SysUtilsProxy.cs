/*
 * What the app asks the device's OS through its native plug-ins: installed apps, opening an app,
 * free disk space (bytes), TV or not, screen size (inches), API level, bundle data, display dpi.
 */
using UnityEngine;

public static class SysUtilsProxy
{
	public static bool AppIsInstalled(string app) { return DeviceOS.installedApps.Contains(app); }
	public static void OpenApp(string app, bool newTask) { DeviceOS.OpenApp(app); }
	public static long freeDiskSpace { get { return DeviceOS.freeDiskSpace; } }
	public static bool isTV { get { return DeviceOS.isTV; } }
	public static float screenSize { get { return DeviceOS.screenSizeInches; } }
	public static int apiLevel { get { return DeviceOS.apiLevel; } }
}

public static class BundleInfoBindings
{
	public static string bundleIdentifier { get { return DeviceOS.bundleIdentifier; } }
	public static string bundleProductName { get { return DeviceOS.productName; } }
}

public static class DisplayMetricsAndroid
{
	public static int DensityDPI { get { return DeviceOS.densityDpi; } }
}
