/*
 * Creates and destroys the Get Full Version view in response to Messenger events registered in
 * DoAwake. mg_gfvCreateUIView instantiates a language-specific prefab and answers with
 * mg_gfvShowUIView. mg_gfvCloseUIView starts a timed close that ends in mg_gfvAfterCloseUIView.
 * The instance and its view mode are shared state: CreateUIView sets both and RealaseUIView clears
 * both, and the view mode's flags are added to and removed from AppState.uiViewMode in step with
 * them.
 */
using UnityEngine;

public class GFVController : GlobalSingletonBehaviour<GFVController>
{
    GameObject _gfvUIViewInstance;
    CyreDorUIViewMode _gfvUIViewMode;

    // _GFVCreateUIViewaction для создания UIView GetFullVersion
    bool CreateUIView(GameObject parentUIView)
    {
        // Only one view can exist at a time; a second create request is refused and reported as
        // false.
        if (_gfvUIViewInstance != null || _gfvUIViewMode != CyreDorUIViewMode.NONE)
        {
            return false;
        }

        // get prefab
        var uiPrefabs = AppSettings.instance.iap.getFullVersionUriPrefabs;
        // The prefab path is picked by the current language, with the default language as the
        // fallback key.
        var pathGFV = uiPrefabs.SafeGetByDefKey(AppState.instance.currentLang, AppSettings.instance.ui.defaultLang);
        var prefabGFV = Resources.Load(pathGFV) as GameObject;
        if (prefabGFV == null)
        {
            return false;
        }

        _gfvUIViewInstance = Instantiate(prefabGFV) as GameObject;
        _gfvUIViewMode = AppSettings.instance.iap.getFullVersionViewMode;

        // Flags are OR-ed in here and masked out in RealaseUIView: with other bits A present and
        // view mode B, A becomes A|B, then A again.
        AppState.instance.uiViewMode |= _gfvUIViewMode;

        _gfvUIViewInstance.name = prefabGFV.name;

        if (parentUIView)
        {
            _gfvUIViewInstance.transform.parent = parentUIView.transform;
            _gfvUIViewInstance.transform.localPosition = prefabGFV.transform.localPosition;
            _gfvUIViewInstance.transform.localScale = prefabGFV.transform.localScale;
        }

        return true;
    }

    void OnCreateUIView(GameObject parentUIView)
    {
        var wasCreated = CreateUIView(parentUIView);
        Messenger.Broadcast("mg_gfvShowUIView", wasCreated);
    }

    bool __isclosing;

    public bool isClosingView
    {
        get { return __isclosing; }
    }

    void OnCloseUIView()
    {
        if (__isclosing || _gfvUIViewInstance == null)
        {
            return;
        }

        // Set before the delayed release so that repeat close requests during the wait are
        // ignored; the callback clears it.
        __isclosing = true;

        var iapSettings = AppSettings.instance.iap;
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(iapSettings.timeWaitBeforeClose, delegate()
        {
            if (RealaseUIView())
            {
                Messenger.Broadcast("mg_gfvAfterCloseUIView");
            }

            __isclosing = false;
        }));
    }

    public bool RealaseUIView()
    {
        AppState.instance.uiViewMode &= ~_gfvUIViewMode;
        // True only when a non-NONE view mode was recorded, so mg_gfvAfterCloseUIView follows only
        // the release of a view this controller created.
        var destroyParent = _gfvUIViewMode != CyreDorUIViewMode.NONE;
        _gfvUIViewMode = CyreDorUIViewMode.NONE;
        if (_gfvUIViewInstance != null)
        {
            Destroy(_gfvUIViewInstance);
            _gfvUIViewInstance = null;
        }

        return destroyParent;
    }

    protected override void DoAwake()
    {
        Messenger.AddListener<GameObject>("mg_gfvCreateUIView", OnCreateUIView);
        Messenger.AddListener("mg_gfvCloseUIView", OnCloseUIView);
    }

    protected override void DoDestroy()
    {
        if (Messenger.eventTable.ContainsKey("mg_gfvCreateUIView"))
        {
            Messenger.RemoveListener<GameObject>("mg_gfvCreateUIView", OnCreateUIView);
        }

        if (Messenger.eventTable.ContainsKey("mg_gfvCloseUIView"))
        {
            Messenger.RemoveListener("mg_gfvCloseUIView", OnCloseUIView);
        }
    }
}
