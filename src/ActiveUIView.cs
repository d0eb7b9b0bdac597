/*
 * A button widget that shows or hides the UIView object and records the change in the shared
 * AppState view-mode flags. DoTouch sets or clears the modeUIView bits in _appState.uiViewMode and
 * broadcasts a before-create or close event. It then runs OnAction either directly or through the
 * parental-gate service, whose cancel callback rolls back the flag only when opening. OnAction
 * toggles the object at once, or, with fading on, blocks the widget, fades out, toggles, fades
 * back in and finally unblocks it.
 */
using FullInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class ActiveUIView : ButtonWidgetStd
{
    [InspectorCategory("Action")]
    [InspectorHeader("Параметры Active UIView")]
    [InspectorMargin(16)]
    [InspectorOrder(1)]
    public CyreDorUIViewMode modeUIView;
    [InspectorCategory("Action")]
    [InspectorOrder(1.1)]
    public GameObject UIView;
    [InspectorCategory("Action")]
    [InspectorComment(CommentType.None, "Эффект перехода")]
    public bool fading;
    /// <summary>
    /// Cached in DoAwake; DoBreakTouch and DoTouch dereference it, so both rely on DoAwake having
    /// run first.
    /// </summary>
    AppState _appState;

    [InspectorOrder(1.2f)]
    [InspectorCategory("Action")]
    [InspectorComment(CommentType.Info, "Если makeActive == true то UIView делается активным")]
    public bool makeActive = true;

    [InspectorCategory("Action")]
    [InspectorShowIf("fading")]
    public float fadingOutTime = 0.5f;
    [InspectorShowIf("fading")]    
    [InspectorCategory("Action")]
    public float fadingInTime = 0.5f;

    protected override void DoAwake()
    {
        base.DoAwake();
        _appState = AppState.instance;
    }

    protected override bool DoBreakTouch()
    {
        // True while the widget is disabled or AppState locks all widgets; DoTouch repeats the
        // same test on its own.
        return !widgetSettings.canExecute || _appState.lockWidgets;
    }

    protected void DoAction()
    {
        if (UIView != null)
            UIView.SetActive(makeActive);
    }

    protected void OnAction()
    {
        if (!fading)
        {
            DoAction();
            return;
        }

        // Blocks repeat touches for the whole fade chain; only the innermost callback restores it.
        // With the defaults of 0.5 and 0.5, DoAction runs 0.7 s after the touch and canExecute
        // returns 1 + 0.5 s later, at 2.2 s.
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
        if (UIView == null)
            return;

        if (!widgetSettings.canExecute || _appState.lockWidgets)
            return;

        if (makeActive)
        {
            // makeActive selects between adding the mode bits with OR and removing them with AND
            // NOT, before the gate is consulted.
            _appState.uiViewMode |= modeUIView;
            Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.BeforeCreateUIView", modeUIView);
        }
        else
        {
            _appState.uiViewMode &= ~modeUIView;
            Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", modeUIView);
        }

        if (widgetSettings.parentalGate)
        {
            _appState.parentalGateSvc.CreateUIView(
                (p) =>
                {
                    OnAction();
                },
                (r) =>
                {
                    // Cancelling the gate undoes the flag only in the opening case; a close leaves
                    // the bits already cleared above.
                    if (makeActive)
                    {
                        _appState.uiViewMode &= ~modeUIView;
                        // Broadcast only when the Messenger event table already holds this event
                        // name.
                        if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.CancelCreateUIView"))
                            Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.CancelCreateUIView", modeUIView);
                    }
                });
        }
        else
        {
            OnAction();
        }
    }
}
