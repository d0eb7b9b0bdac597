using UnityEngine;
using System;
using System.Collections.Generic;

using FullInspector;

/// <summary>
/// Простая кнопка UriOpenButton для перехода к кастомному url-адресу
/// </summary>
[DisallowMultipleComponent]
public class UriOpenButton : BaseOpenUrlButton {


	#region INSPECTOR_SETTINGS

	/// <summary>
	/// Url по-умолчанию, если не указан конкретный для платформы
	/// </summary>
	[InspectorOrder(1f), InspectorCategory("Action"), InspectorMargin(12)]
	public string defaultUri;

	/// <summary>
	/// Словарь пар платформа-url
	/// необходимо использовать URI , вместо RAW имени (иначе переопределение словаря будет неправильно сериализовано)
	/// </summary>
	[SerializeField, InspectorHidePrimary]
	private Dictionary<CyreDorPlatform, string> _uri;
	[InspectorCategory("Action")]
	[InspectorOrder(2f), ShowInInspector]
	public Dictionary<CyreDorPlatform, string> uri { 
		get {
				
			if (this._uri == null) {
				this._uri = new Dictionary<CyreDorPlatform, string>();
			}
			if (this._uri.Count < 1) {
				this._uri = new Dictionary<CyreDorPlatform, string>() {
					{CyreDorPlatform.WebGLPlayer, defaultUri},
					{CyreDorPlatform.OSXWebPlayer, defaultUri}
				};
			}

			return this._uri; 
		}
		private set {
			this._uri = value;
		}
	}

	#endregion

	public override string GetUri () {
		return this.uri.SafeGet(MgUnityHelper.platform, defaultUri);
	}

}
