/*
 * A button widget that destroys the UIView object, which defaults to its parent, and announces the
 * close over Messenger. A touch invokes beforePrefabCloseEvent and broadcasts CloseUIView; the
 * object is then destroyed and AfterCloseUIView is broadcast. With fading on, the destroy and the
 * after-event wait past a fade-out while widgets are locked. Escape can also trigger it, and a
 * rejected touch broadcasts breakCloseUIView.
 */
using System;
using FullInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class CloseUIView : ButtonWidgetStd
{
    [InspectorCategory("Action")]
    [InspectorHeader("Настройки закрытия UIView")]
    [InspectorMargin(16)]
    public GameObject UIView;
    [InspectorCategory("Action")]
    public CyreDorUIViewMode UIViewMode;
    [InspectorCategory("Action")]
    public bool callUnloadAssets;
    [InspectorCategory("Action")]
    [InspectorComment(CommentType.None, "Обрабатывать Esc")]
    public bool isHookEsc;
    [InspectorCategory("Action")]
    [InspectorComment(CommentType.None, "Эффект перехода")]
    public bool fading;
    public Action<MonoBehaviour> beforePrefabCloseEvent;

    [InspectorShowIf("fading")]
    [InspectorCategory("Action")]
    public float fadingOutTime = 0.5f;
    [InspectorShowIf("fading")]    
    [InspectorCategory("Action")]
    public float fadingInTime = 0.5f;

    protected override void DoAwake()
    {
        // With no target assigned, the direct parent object is the one that gets destroyed.
        if (UIView == null)
            UIView = transform.parent.gameObject;
    }

    protected void OnAction()
    {
        if (UIView != null)
        {
            Destroy(UIView);
            // Clearing the reference makes DoTouch ignore any further touches once the view has
            // been destroyed.
            UIView = null;
        }
    }

    protected override bool DoBreakTouch()
    {
        bool res = base.DoBreakTouch();
        // Lets listeners know that a close attempt was rejected for this mode.
        if (res)
            Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.breakCloseUIView", UIViewMode);
        return res;
    }

    protected override void DoTouch()
    {
        if (UIView == null)
            return;

        if (!fading)
        {
            if (beforePrefabCloseEvent != null)
                beforePrefabCloseEvent(this);

            Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", UIViewMode);
            OnAction();
            Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.AfterCloseUIView", UIViewMode);
            return;
        }

        if (beforePrefabCloseEvent != null)
            beforePrefabCloseEvent(this);
        
        Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", UIViewMode);
        widgetSettings.canExecute = false;
        // Saves the previous lock so that the callback restores it rather than simply unlocking.
        bool lockState = AppState.instance.lockWidgets;
        // A local copy, so the after-event reports the mode as it was when touched.
        CyreDorUIViewMode mode = UIViewMode;
        AppState.instance.lockWidgets = true;
        MgScreenFaderController.Run(Mage.Effects.CyreDorFadingMode.OutContinued, fadingOutTime);
        // With a fadingOutTime of 0.5, the destroy happens 0.7 s after the touch; this path starts
        // no fade-in.
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingOutTime + 0.2f, () =>
        {
            widgetSettings.canExecute = true;
            AppState.instance.lockWidgets = lockState;
            OnAction();
            Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.AfterCloseUIView", mode);
        }));
    }

    protected override void DoDestroy()
    {
        // Frees unreferenced assets when this button is destroyed along with its view.
        if (callUnloadAssets)
            Resources.UnloadUnusedAssets();
    }

    void Update()
    {
        if (!isHookEsc)
            return;

        // Escape is ignored while the parental gate is shown; ResetInputAxes clears input for this
        // frame so the same key-up is not handled again.
        if (Input.GetKeyUp(KeyCode.Escape) && !AppState.instance.isShowParentalGate)
        {
            Input.ResetInputAxes();
            Touch();
        }
    }
}
