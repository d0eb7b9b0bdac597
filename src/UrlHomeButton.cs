using UnityEngine;

using FullInspector;

/// <summary>
/// Простая кнопка UrlHomeButton для перехода к внешней корпоративной странице
/// </summary>
public class UrlHomeButton : BaseOpenUrlButton {

	public override string GetUri () {
		return AppSettings.instance.ui.uriHome;
	}

}
