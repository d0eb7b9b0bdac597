/*
 * Screen types with a layout of their own: on the 4:3 screen the silhouette game's desk runs
 * across the bottom.
 */
using EngineObjects;

public static class Devices
{
	public const DeviceObj.ScreenType HorisontalScreen = DeviceObj.ScreenType.iPad;
}
