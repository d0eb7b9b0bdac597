/*
 * A button widget that loads a UIView prefab from Resources, instantiates it under a container and
 * tracks its mode in AppState. DoTouch refuses while the widget is disabled, a UIView is already
 * shown or widgets are locked. Otherwise it sets the mode flag, broadcasts BeforeCreateUIView and
 * reaches OnAction either directly or through the parental gate. OnAction calls DoAction at once
 * or after a fade-out. DoAction instantiates the cached prefab and broadcasts ShowUIView with
 * whether a prefab was found. The flag is cleared again on gate cancel or when a CloseUIView
 * message carrying the same mode arrives.
 */
using FullInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class OpenUIView : ButtonWidgetStd
{
    [InspectorCategory("Action")]
    [InspectorTooltip("Родительский объект для загружаемого префаба UIView")]
    [InspectorName("UIContainer")]
    [InspectorHeader("Настройки создания UIView")]
    public GameObject UIContainer;
    [InspectorCategory("Action")]    
    [InspectorComment(CommentType.None, "Режим отображения UIView")]
    public CyreDorUIViewMode modeUIView;
    [InspectorComment(CommentType.None, "Эффект перехода")]
    [InspectorCategory("Action")]    
    public bool fading;

    /// <summary>
    /// Caches the loaded prefab asset, not an instance, so later opens skip Resources.Load.
    /// </summary>
    GameObject _handleView;
    AppState _appState;

    [InspectorCategory("Action")]
    [InspectorName("Auto Bind UIContainer")]
    public bool autoBindUIContainer = true;
    [InspectorCategory("Action")]
    public string uriUIView = "UI/infoUIView";
    [InspectorCategory("Action")]    
    [InspectorTooltip("Относительно родительский объект UIContainer")]
    [InspectorName("Position UIView")]
    [InspectorShowIf("isUIContainer")]
    public Vector3 positionUIView = Vector3.zero;
    [InspectorTooltip("Относительно родительский объект UIContainer")]
    [InspectorShowIf("isUIContainer")]
    [InspectorName("Scale UIView")]
    [InspectorCategory("Action")]
    public Vector3 scaleUIView = Vector3.one;
    [InspectorShowIf("isUIContainer")]
    [InspectorTooltip("Относительно родительский объект UIContainer")]    
    [InspectorCategory("Action")]
    [InspectorName("Rotation UIView")]
    public Quaternion rotationUIView = Quaternion.identity;

    [InspectorCategory("Action")]
    [InspectorShowIf("fading")]
    public float fadingOutTime = 0.5f;
    [InspectorCategory("Action")]
    [InspectorShowIf("fading")]
    public float fadingInTime = 0.5f;

    /// <summary>
    /// Read by InspectorShowIf to decide whether the position, scale and rotation fields are shown.
    /// </summary>
    bool isUIContainer
    {
        get { return UIContainer != null || autoBindUIContainer; }
    }

    GameObject GetHandleUIView()
    {
        if (_handleView != null)
            return _handleView;

        // For Lite apps the lookup tries uriUIView plus ConvertToString first, then uriUIView plus
        // "Lite" (for example "UI/infoUIViewLite"), then the plain path.
        if (AppSettings.instance.appInfo.activeAppType == CyreDorType.Lite)
        {
            _handleView = Resources.Load<GameObject>(uriUIView + CyreDorType.Lite.ConvertToString());
            if (_handleView == null)
                _handleView = Resources.Load<GameObject>(uriUIView + "Lite");
            if (_handleView == null)
                _handleView = Resources.Load<GameObject>(uriUIView);
        }
        else
        {
            _handleView = Resources.Load<GameObject>(uriUIView);
        }
        return _handleView;
    }


    void OnCloseUIView(CyreDorUIViewMode mode)
    {
        // Every OpenUIView hears every close; exact equality filters out the other modes.
        if (mode != modeUIView)
            return;

        _appState.uiViewMode &= ~modeUIView;
    }
  
    #region Унаследованные вызовы

    protected override void DoAwake()
    {
        base.DoAwake();

        _appState = AppState.instance;

        // The listener is removed in DoDestroy.
        Messenger.AddListener<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", OnCloseUIView);
        // Looked up by name only once, in DoAwake; GameObject.Find returns only active objects.
        if(UIContainer == null && autoBindUIContainer)
            UIContainer = GameObject.Find(AppConfig.nameUIContainer);
    }

    protected override bool DoBreakTouch()
    {
        return !widgetSettings.canExecute || _appState.isShowUIView || _appState.lockWidgets;
    }

    protected void DoAction()
    {
        if (_handleView == null)
            _handleView = GetHandleUIView();

        // When no prefab loads, nothing is instantiated, but ShowUIView is still broadcast, with
        // false.
        bool isDefaultUIView = _handleView != null;

        if (isDefaultUIView)
        {
            var uiIntance = Instantiate(_handleView);
            if (UIContainer)
            {
                // The local pose set below is measured relative to the container; without a
                // container the instance keeps the prefab's own pose at the scene root.
                uiIntance.transform.parent = UIContainer.transform;
                uiIntance.transform.localPosition = positionUIView;
                uiIntance.transform.localRotation = rotationUIView;
                uiIntance.transform.localScale = scaleUIView;  
            }
        }
        if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.ShowUIView"))
            Messenger.Broadcast<CyreDorUIViewMode, bool>("CyreDorUIViewEvent.ShowUIView", modeUIView, isDefaultUIView);
    }

    protected void OnAction()
    {
        if (!fading)
        {
            DoAction();
            return;
        }

        // The same fade chain as ActiveUIView: with the defaults, the view appears at 0.7 s and
        // the widget unblocks at 2.2 s.
        widgetSettings.canExecute = false;
        MgScreenFaderController.Run(Mage.Effects.CyreDorFadingMode.OutContinued, fadingOutTime);
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingOutTime + 0.2f, () =>
        {
            DoAction();
            MgScreenFaderController.Run(Mage.Effects.CyreDorFadingMode.In, fadingInTime);
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(1, () =>
            {
                StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingInTime, () =>
                {
                    widgetSettings.canExecute = true;
                }));

            }));
        }));
    }

    protected override void DoTouch()
    {
        if (!widgetSettings.canExecute || _appState.isShowUIView || _appState.lockWidgets)
            return;

        // The flag is set before the gate, so the gate's cancel callback has to clear it again.
        _appState.uiViewMode |= modeUIView;
        Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.BeforeCreateUIView", modeUIView);
        if (widgetSettings.parentalGate)
        {
            _appState.parentalGateSvc.CreateUIView(
                (p) =>
                {
                    OnAction();
                },
                (r) =>
                {
                    _appState.uiViewMode &= ~modeUIView;
                    Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.CancelCreateUIView", modeUIView);
                });
        }
        else
        {
            OnAction();
        }
    }

    protected override void DoDestroy()
    {
        // Removes the listener only when the event name is still present in the Messenger table.
        if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.CloseUIView"))
            Messenger.RemoveListener<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", OnCloseUIView);
    }
    #endregion Унаследованные вызовы
}
