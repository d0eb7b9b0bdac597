/*
 * Supplies the screen resolution and a pixels-per-centimetre figure, each computed lazily on first
 * access and then cached in static fields. PixelsPerCm prefers Screen.dpi. When that is not
 * positive, it falls back to fixed per-platform values, and on Android and iPhone it picks the
 * value from the screen size.
 */
using UnityEngine;

namespace Beldero.Utils
{
	public static class PlatformUtils 
	{
		/// <summary>
		/// A value of 0 means the resolution has not been computed yet.
		/// </summary>
		static int screenResolutionX = 0;
		static int screenResolutionY;
		static float pixelsPerCm;
	
		private static void GetScreenResolution()
		{
			foreach (var res in Screen.resolutions)
			{
				// Keeps a resolution only if it is strictly larger in both dimensions, so a mode
				// that is wider but shorter does not replace the current one.
				if (res.width > screenResolutionX && res.height > screenResolutionY)
				{
					screenResolutionX = res.width;
					screenResolutionY = res.height;
				}
			}
			// If no mode was found, this falls back to the current window size.
			if (screenResolutionX == 0) screenResolutionX = Screen.width;
			if (screenResolutionY == 0) screenResolutionY = Screen.height;
		}

		public static int ScreenResolutionX
		{
			get
			{
				if (screenResolutionX == 0) GetScreenResolution();
				return screenResolutionX;
			}
		}

		public static int ScreenResolutionY
		{
			get
			{
				if (screenResolutionY == 0) GetScreenResolution();
				return screenResolutionY;
			}
		}

		public static float PixelsPerCm
		{
			get
			{
				// 画面サイズから px/cm を求める
				// MonoTouch,MonoDroid であれば Screen.dpi を使用できる
				if (pixelsPerCm > 0) return pixelsPerCm;
				var ppi = Screen.dpi;
				if (ppi <= 0f)
				{
					var x = ScreenResolutionX;
					var y = ScreenResolutionY;
					switch (Application.platform)
					{
					case RuntimePlatform.OSXEditor:
					case RuntimePlatform.OSXPlayer:
					case RuntimePlatform.OSXDashboardPlayer:
						ppi = 72f; break;
					case RuntimePlatform.WindowsPlayer:
					case RuntimePlatform.WindowsEditor:
						ppi = 96; break;
					case RuntimePlatform.WSAPlayerX86:
					case RuntimePlatform.WSAPlayerX64:
					case RuntimePlatform.WSAPlayerARM:
						ppi = 96; break;
					case RuntimePlatform.LinuxPlayer: ppi = 96; break;
					case RuntimePlatform.Android:
						ppi = DisplayMetricsAndroid.DensityDPI; // it often returns -1
						if (ppi <= 0)
						{
							var s = Mathf.Min(x, y);
							var l = Mathf.Max(x, y);
							// Buckets by the short and long sides. For example, 1280x720 gives
							// l=1280 and s=720, which selects 320.
							if (l >= 960 && s >= 720) ppi = 320f;
							else if (l >= 640 && s >= 480) ppi = 240f;
							else if (l >= 470 && s >= 320) ppi = 160f;
							else ppi = 120f;
						}
						break;
					case RuntimePlatform.IPhonePlayer:
						// This case matches only on the width.
						if (x == 640) ppi = 326f;
						else if (x == 1024) ppi = 132f;
						else if (x == 2048) ppi = 264f;
						else ppi = 163f;
						break;
					case RuntimePlatform.WP8Player: ppi = 140f; break;
					default: ppi = 96f; break;
					}
				}
	
				// There are 2.54 cm per inch, so 96 ppi gives about 37.8 px/cm.
				pixelsPerCm = ppi * 1f / 2.54f;
				return pixelsPerCm;
			}
		}
	}
}
