/*
 * Fills a cross-promotion "hot" banner button from the active banner in CPStateController's app
 * data holder, and opens that app's store link when tapped. UpdateAppInfo should run before a tap
 * so that uriInStore and shortBundleId hold the banner's values. It finds the children iconHot,
 * textHot, textDescript and screenshot, sets their textures, texts and positions, and reports
 * problems as a return code. DoTouch logs a touchHot analytics event, then logs openHot and opens
 * the stored URI, behind the parental gate when that is enabled.
 */
using System.Collections.Generic;
using Mage.Effects;
using UnityEngine;
using UnityEngine.Analytics;
using FullInspector;
using System;

[DisallowMultipleComponent]
public class CPAppHotInfo : ButtonWidgetStd
{
    [InspectorCategory("Action"), InspectorMargin(16), InspectorHeader("Параметры Cross Promo:")]
    public string shortBundleId;
    [InspectorCategory("Action")]
    public string uriInStore;

	private CPStateController _cpState;

	public string GetUri()
	{
        return uriInStore;
	}

    /// <summary>
    /// Returns 1 or 2 when the icon or title child is missing, and -10 when there is no active
    /// banner. Otherwise it returns the last soft error seen: -1 for an icon that loaded as the
    /// black texture, -2 for an empty title, -4 for a missing screenshot, or 0. Later errors
    /// overwrite earlier ones, so a failed icon followed by a failed screenshot returns -4.
    /// </summary>
    public int UpdateAppInfo()
    {
        // Fetched on every call, so the lookups below do not depend on DoAwake having run first.
        _cpState = CPStateController.instance;

        GameObject hotIcon = gameObject.FindChild("iconHot");
        if (hotIcon == null)
        {
            return 1;
        }
        GameObject hotTitle = gameObject.FindChild("textHot");
        if (hotTitle == null)
        {
            return 2;
        }
		GameObject hotDescription = gameObject.FindChild("textDescript");

        // Re-shows the icon, since an earlier call may have hidden it in the black-texture branch
        // below.
        hotIcon.SetActive (true);

        CP31AppDataHolder holder = _cpState.appDataHolder;
        CP31AppInfo info = holder.ActiveBanner;
        if (info == null)
            return -10;
        int error = 0;

        // Copied before any image check, so a tap still opens this banner's store page when its
        // images fail to load.
        uriInStore = info.uriInStore;
        shortBundleId = info.shortBundleId;

        Texture2D icon = _cpState.SmartLoadImage(info.bannerIcon);
        hotIcon.GetComponent<Renderer>().material.mainTexture = icon;
        // The black texture marks a failed load. Hiding the icon's parent also hides the frame
        // around it; the icon itself is hidden only when it has no parent.
        if (icon == Texture2D.blackTexture)
        {
            Transform trfParentIcon = hotIcon.transform.parent;
            if (trfParentIcon)
                trfParentIcon.gameObject.SetActive(false);
            else
                hotIcon.SetActive(false);
            error = -1;
        }

        // Without localized banner text, the title, description and screenshot are left as they
        // were, and error keeps any icon result.
        if (info.langInfo != null && info.langInfo.bannerText != null)
        {
            TextMesh titleText = hotTitle.GetComponent<TextMesh>();
            if (titleText)
            {
                titleText.text = info.langInfo.bannerText.h1;
                hotTitle.transform.localPosition = info.langInfo.bannerText.h1Position;
                if (String.IsNullOrEmpty(titleText.text))
                {
                    error = -2;
                }
            }
            // The description child is optional, and its absence does not change the error code.
            if (hotDescription)
            {
                TextMesh description = hotDescription.GetComponent<TextMesh>();
                if (description)
                {
                    description.text = info.langInfo.bannerText.h2;
                    hotDescription.transform.localPosition = info.langInfo.bannerText.h2Position;
                }
            }

            GameObject screenshot = gameObject.FindChild("screenshot");
            if (screenshot)
            {
                icon = _cpState.SmartLoadImage(info.screenshot);
                if (icon != Texture2D.blackTexture)
                {
                    screenshot.GetComponent<Renderer>().material.mainTexture = icon;
                }
                else
                {
                    screenshot.SetActive(false);
                    error = -4;
                }
            }
        }
        return error;
    }
		
    protected override void DoAwake ()
    {
        if (_cpState == null)
            _cpState = CPStateController.instance;

        // The parental gate is switched off on every platform except iOS, so DoTouch opens the
        // store directly there.
        if (AppSettings.instance.appInfo.activeAppType != CyreDorType.iOS)
            widgetSettings.parentalGate = false;
    }

    protected override bool DoBreakTouch()
    {
        var result = base.DoBreakTouch();
        // A tap is also refused while the cross-promotion view is closing.
        if (!result)
            result = _cpState.isClosingUIView;

        return result;
    }

    protected override void DoTouch()
    {
		string uiType = _cpState.cpUIViewTypeName;
		Dictionary<string, object> data = new Dictionary<string, object>() {
			{ "action", "touchHot" },
			{ "bundleId", shortBundleId }
		};
		Analytics.CustomEvent(uiType, data);

		// With the gate on, the openHot event and the URL open happen only inside the callback
		// passed to the gate service. The touchHot event above is sent in either case.
		if (widgetSettings.parentalGate)
		{
			AppState.instance.parentalGateSvc.CreateUIView((MonoBehaviour p) => 
			{
				string uit = _cpState.cpUIViewTypeName;
				Dictionary<string, object> dt = new Dictionary<string, object>() {
					{ "action", "openHot" },
					{ "bundleId", shortBundleId }
				};
				Analytics.CustomEvent(uit, dt);
				Application.OpenURL(GetUri());
			});
		} else
		{
            string uit = _cpState.cpUIViewTypeName;
            data = new Dictionary<string, object>() {
				{ "action", "openHot" },
				{ "bundleId", shortBundleId }
			};
			Analytics.CustomEvent(uit, data);
			Application.OpenURL(GetUri());
		}

    }

}
