/*
 * Full-version switch: listens to "mg_fvtAction". CreateUIView opens the view that offers the
 * installed full version (prefab UI/FVTSwitchAppView, whose FVTSwitchAppButton sends the other
 * two actions) under the UI container; OpenApp opens the full version and closes the view;
 * CloseUIView closes it. The view holds the BuyFullVersionView flag while open.
 */
using UnityEngine;

public class FVTSwitchAppController : GlobalSingletonBehaviour<FVTSwitchAppController>
{
	public const string uriPrefab = "UI/FVTSwitchAppView";
	GameObject _view;

	void OnAction(FVTAction action)
	{
		switch (action)
		{
			case FVTAction.CreateUIView:
				if (_view != null) return;
				var prefab = Resources.Load<GameObject>(uriPrefab);
				if (prefab == null) return;
				_view = Instantiate(prefab);
				_view.name = AppConfig.prefixFVTAutoObject + prefab.name;
				var parent = AppState.instance.uiContainer;
				if (parent != null)
				{
					_view.transform.parent = parent.transform;
					_view.transform.localPosition = prefab.transform.localPosition;
					_view.transform.localScale = prefab.transform.localScale;
				}
				AppState.instance.uiViewMode |= CyreDorUIViewMode.BuyFullVersionView;
				break;
			case FVTAction.OpenApp:
				SysUtilsProxy.OpenApp(AppSettings.instance.appInfo.GetFullVersionAppUrl(), true);
				CloseView();
				break;
			case FVTAction.CloseUIView:
				CloseView();
				break;
		}
	}

	void CloseView()
	{
		if (_view == null) return;
		Destroy(_view);
		_view = null;
		AppState.instance.uiViewMode &= ~CyreDorUIViewMode.BuyFullVersionView;
	}

	protected override void DoAwake()
	{
		Messenger.AddListener<FVTAction>("mg_fvtAction", OnAction);
	}

	protected override void DoDestroy()
	{
		Messenger.RemoveListener<FVTAction>("mg_fvtAction", OnAction);
	}
}
