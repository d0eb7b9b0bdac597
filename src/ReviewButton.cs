using UnityEngine;

using FullInspector;

/// <summary>
/// Простая кнопка ReviewButton для перехода к магазину приложений по текущему AppId
/// </summary>
[DisallowMultipleComponent]
public class ReviewButton : BaseOpenUrlButton {

	private const string UrlRate = "market://details?id={0}&reviewId=0";

	public override string GetUri () {
		return string.Format(UrlRate, AppSettings.instance.appInfo.appId);
	}

}
