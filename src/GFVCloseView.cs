/*
 * Close button for the Get Full Version view. A touch or the Escape key logs a close analytics
 * event and broadcasts mg_gfvCloseUIView, which GFVController handles; touches are refused while a
 * close is already under way.
 */
using UnityEngine;
using FullInspector;

[DisallowMultipleComponent]
public class GFVCloseView : ButtonWidgetStd
{
    [InspectorHeader("Закрытие Get Full Version UIView:")]
    [InspectorMargin(16),InspectorCategory("Action")]
    public bool callUnloadAssets = false;

    protected override bool DoBreakTouch()
    {
        var isBreak = base.DoBreakTouch();
        if (!isBreak)
        {
            // Refuses touches while GFVController is waiting out its close delay, so repeated taps
            // send nothing more.
            isBreak = GlobalSingletonBehaviour<GFVController>.instance.isClosingView;
        }

        return isBreak;
    }

    // If you changed please change GetFullVersionButton similary
    protected override void DoTouch()
    {
        if (GlobalSingletonBehaviour<GFVController>.instance.isClosingView)
        {
            return;
        }

        var name = typeof(GetFullVersionButton).Name;
        var evt = new System.Collections.Generic.Dictionary<string,object>();
        evt.Add("action", "close");

        UnityEngine.Analytics.Analytics.CustomEvent(name, evt);

        Messenger.Broadcast("mg_gfvCloseUIView");
    }

    protected override void DoDestroy()
    {
        if (callUnloadAssets)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    void Update()
    {
        // Escape closes the view unless the parental gate is showing. ResetInputAxes clears input
        // for the frame, so the same key press isn't handled again.
        if (Input.GetKeyUp(KeyCode.Escape) && !AppState.instance.isShowParentalGate)
        {
            Input.ResetInputAxes();
            Touch();
        }
    }
}
