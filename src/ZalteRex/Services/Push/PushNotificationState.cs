/*
 * Holds the data of the last opened push banner in static fields shared by the push controller and
 * the banner buttons. ClearData returns every field to its default: an empty string for text and
 * the black texture for the banner.
 */
using UnityEngine;

namespace ZalteRex.Services.Push {
	/// <summary>
	/// Статическое состояние пуш уведомления.
	/// </summary>
	public static class PushNotificationState {
		/// <summary>
		/// Read-only aliases: appID is bundleID and paidAppID is paidBundleID.
		/// </summary>
		public static string appID { get { return bundleID; } }
		public static string paidAppID { get { return paidBundleID; } }

		public static string bundleID = string.Empty;
		public static string paidBundleID = string.Empty;
		public static string appleID = string.Empty;
		public static string paidAppleID = string.Empty;
		public static string body = string.Empty;
		public static string title = string.Empty;
		public static string subtitle = string.Empty;
		public static Texture2D banner = Texture2D.blackTexture;

		public static void ClearData() {
			bundleID = string.Empty;
			paidBundleID = string.Empty;
			appleID = string.Empty;
			paidAppleID = string.Empty;
			body = string.Empty;
			title = string.Empty;
			subtitle = string.Empty;
			banner = Texture2D.blackTexture;
		}
	}
}
