/*
 * Listens on the global Messenger for the open, cancel, show and close events of the
 * cross-promotion view, the purchase or feature view and the app-link view. It answers each event
 * by locking or unlocking all button groups and by showing or hiding the promo stamp. Awake
 * subscribes and OnDestroy unsubscribes, both using the same app-type and purchase-enabled checks,
 * so they pick the same set of channels. DoCreateCPView fades the screen out, waits, asks for the
 * promotion view under parentUIView, then fades back in. The state is shared through
 * AppState.instance and the static ButtonsGroup locks.
 */
using UnityEngine;
using EngineObjects;
using Mage.Effects;

public class CyreDorUIEventProxy : MonoBehaviour
{
	public GameObject	parentUIView;
	public bool			hideStampWhenIAP = true;
	public float		fadingOutTime = 0.5f;
	public float		fadingInTime = 0.5f;

	static bool __firstRun = true;

	void LockGameUI(bool isLock)
	{
		if(isLock)
			ButtonsGroup.LockAllGroups();
		else
			ButtonsGroup.UnlockAllGroups();
	}

	/// <summary>
	/// The broadcast is sent only when some listener has registered "mg_cpStampAction", so with no
	/// stamp in the scene the call does nothing.
	/// </summary>
	void EnabledStamp(bool enabled)
	{
		if(Messenger.eventTable.ContainsKey("mg_cpStampAction"))
			Messenger.Broadcast<CPStampAction, bool>("mg_cpStampAction", CPStampAction.Show, enabled);
	}

	/// <summary>
	/// Sets the shared flag that DoCreateCPView checks before it opens a view.
	/// </summary>
	void LockUIWidgets(bool isLock)
	{
		AppState.instance.lockWidgets = isLock;
	}

	/// <summary>
	/// This event is shared by several view modes, and only the app-links mode releases the button
	/// lock and brings the stamp back.
	/// </summary>
	void OnAfterCloseUIView_AppLink(CyreDorUIViewMode mode)
	{
		if(mode == CyreDorUIViewMode.AppLinksView)
		{
			LockGameUI(false);
			EnabledStamp(true);
		}
	}

	public void DoCreateCPView()
	{
		// Refuses to start while a view is shown, widgets are locked or any button touch is still
		// in progress, so a second tap cannot stack two views.
		if(AppState.instance.isShowUIView || AppState.instance.lockWidgets || ButtonWidgetStd.countTouchInProcess > 0)
			return;

		MgScreenFaderController.Run(CyreDorFadingMode.OutContinued, fadingOutTime);
		// The callback waits 0.25 s past the fade-out, for example 0.75 s with the default 0.5 s,
		// so the view is created while the screen is fully faded.
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingOutTime + 0.25f, () =>
			{
				// If nothing has registered the create event, no view appears, but the screen
				// still fades back in.
				if(Messenger.eventTable.ContainsKey("mg_cpCreateUIView"))
					Messenger.Broadcast<GameObject>("mg_cpCreateUIView", this.parentUIView);

				MgScreenFaderController.Run(CyreDorFadingMode.In, fadingInTime);
			}));
	}

	void OnBeforeCreateUIView_CP()
	{
		LockGameUI(true);
	}

	void OnCancelCreateUIView_CP()
	{
		LockGameUI(false);
	}

	void OnShowUIView_CP(bool isShow)
	{
		// Only the hide case is acted on, and showing keeps the lock taken in
		// OnBeforeCreateUIView_CP.
		if(!isShow)
			LockGameUI(false);
	}

	void OnAfterCloseUIView_CP()
	{
		LockGameUI(false);
	}

	/// <summary>
	/// Used by both the purchase channel and the feature channel, and Awake binds it to whichever
	/// one is active.
	/// </summary>
	void OnBeforeCreateUIView_IAP()
	{
		LockGameUI(true);
		if(hideStampWhenIAP)
			EnabledStamp(false);
	}

	void OnCancelCreateUIView_IAP()
	{
		LockGameUI(false);
		if(hideStampWhenIAP)
			EnabledStamp(true);
	}

	void OnShowUIView_IAP(bool isShow)
	{
		if(!isShow)
		{
			LockGameUI(false);
			if(hideStampWhenIAP)
				EnabledStamp(true);
		}
	}

	void OnCloseUIView_IAP(bool refreshProduct)
	{
		// The unlock is deferred 0.2 s after the before-close event, and refreshProduct is not
		// read here.
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.2f, () =>
			{
				LockGameUI(false);
				if(hideStampWhenIAP)
					EnabledStamp(true);
			}));
	}
	
	void OnCloseUIView_GFV()
	{		
		// Uses the same 0.2 s deferred unlock as the purchase close, but it is wired to the
		// after-close event.
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.2f, () =>
																  { 
			LockGameUI(false);
			if(hideStampWhenIAP)
				EnabledStamp(true);
		}));
	}

	void Awake()
	{
		Messenger.AddListener<CyreDorUIViewMode>("CyreDorUIViewEvent.AfterCloseUIView", OnAfterCloseUIView_AppLink);

		Messenger.AddListener("mg_cpBeforeCreateUIView", OnBeforeCreateUIView_CP);
		Messenger.AddListener("mg_cpCancelCreateUIView", OnCancelCreateUIView_CP);
		Messenger.AddListener<bool>("mg_cpShowUIView", OnShowUIView_CP);
		Messenger.AddListener("mg_cpAfterCloseUIView", OnAfterCloseUIView_CP);

		// The purchase or feature channels are subscribed only when the active app type is not
		// IAPApp, and iap.enabled picks one set, never both.
		if(AppSettings.instance.appInfo.activeAppType != CyreDorType.IAPApp)
		{
			if(AppSettings.instance.iap.enabled)
			{
				Messenger.AddListener("mg_iapBeforeCreateUIView", OnBeforeCreateUIView_IAP);
				Messenger.AddListener("mg_iapCancelCreateUIView", OnCancelCreateUIView_IAP);
				Messenger.AddListener<bool>("mg_iapShowUIView", OnShowUIView_IAP);
				Messenger.AddListener<bool>("mg_iapUIViewBeforeClose", OnCloseUIView_IAP);
			}
			else
			{
				Messenger.AddListener("mg_gfvBeforeCreateUIView", OnBeforeCreateUIView_IAP);
				Messenger.AddListener("mg_gfvCancelCreateUIView", OnCancelCreateUIView_IAP);
				Messenger.AddListener<bool>("mg_gfvShowUIView", OnShowUIView_IAP);
				Messenger.AddListener("mg_gfvAfterCloseUIView", OnCloseUIView_GFV);
			}
		}

		// Clears any leftover widget lock, then shows the stamp if a stamp listener already
		// exists.
		AppState.instance.lockWidgets = false;

		if(Messenger.eventTable.ContainsKey("mg_cpStampAction"))
			Messenger.Broadcast<CPStampAction, bool>("mg_cpStampAction", CPStampAction.Show, true);

		// Falls back to the shared UI container when no parent is assigned.
		if(this.parentUIView == null)
			this.parentUIView = AppState.instance.uiContainer;
	}

	void OnDestroy()
	{
		// Each removal is guarded by ContainsKey, so an event with no table entry is skipped.
		if(Messenger.eventTable.ContainsKey("mg_cpBeforeCreateUIView"))
			Messenger.RemoveListener("mg_cpBeforeCreateUIView", OnBeforeCreateUIView_CP);

		if(Messenger.eventTable.ContainsKey("mg_cpCancelCreateUIView"))
			Messenger.RemoveListener("mg_cpCancelCreateUIView", OnCancelCreateUIView_CP);

		if(Messenger.eventTable.ContainsKey("mg_cpShowUIView"))
			Messenger.RemoveListener<bool>("mg_cpShowUIView", OnShowUIView_CP);

		if(Messenger.eventTable.ContainsKey("mg_cpAfterCloseUIView"))
			Messenger.RemoveListener("mg_cpAfterCloseUIView", OnAfterCloseUIView_CP);

		// Repeats Awake's branch, so the channels removed are the ones subscribed there as long as
		// the settings are unchanged.
		if(AppSettings.instance.appInfo.activeAppType != CyreDorType.IAPApp)
		{
			if(AppSettings.instance.iap.enabled)
			{
				if(Messenger.eventTable.ContainsKey("mg_iapBeforeCreateUIView"))
					Messenger.RemoveListener("mg_iapBeforeCreateUIView", OnBeforeCreateUIView_IAP);

				if(Messenger.eventTable.ContainsKey("mg_iapCancelCreateUIView"))
					Messenger.RemoveListener("mg_iapCancelCreateUIView", OnCancelCreateUIView_IAP);

				if(Messenger.eventTable.ContainsKey("mg_iapShowUIView"))
					Messenger.RemoveListener<bool>("mg_iapShowUIView", OnShowUIView_IAP);

				if(Messenger.eventTable.ContainsKey("mg_iapUIViewBeforeClose"))
					Messenger.RemoveListener<bool>("mg_iapUIViewBeforeClose", OnCloseUIView_IAP);
			}
			else
			{
				if(Messenger.eventTable.ContainsKey("mg_gfvBeforeCreateUIView"))
					Messenger.RemoveListener("mg_gfvBeforeCreateUIView", OnBeforeCreateUIView_IAP);

				if(Messenger.eventTable.ContainsKey("mg_gfvCancelCreateUIView"))
					Messenger.RemoveListener("mg_gfvCancelCreateUIView", OnCancelCreateUIView_IAP);

				if(Messenger.eventTable.ContainsKey("mg_gfvShowUIView"))
					Messenger.RemoveListener<bool>("mg_gfvShowUIView", OnShowUIView_IAP);

				if(Messenger.eventTable.ContainsKey("mg_gfvAfterCloseUIView"))
					Messenger.RemoveListener("mg_gfvAfterCloseUIView", OnCloseUIView_GFV);
			}
		}

		if(Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.AfterCloseUIView"))
			Messenger.RemoveListener<CyreDorUIViewMode>("CyreDorUIViewEvent.AfterCloseUIView", OnAfterCloseUIView_AppLink);
	}
}
