/*
 * Button that sets the app's current UI language to its configured language. A touch is ignored
 * when that language is already current.
 */
using FullInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class SelectLangButton : ButtonWidgetStd {

  [InspectorCategory("Action")]
  [InspectorHeader("Параметры Select Lang:")]
  [InspectorMargin(16)]
  public CyreDorUILang lang;

  private AppState _appState;

  protected override void DoAwake()
  {
    _appState = AppState.instance;
  }
  protected override bool DoBreakTouch()
  {
    return lang == _appState.currentLang;
  }
  protected override void DoTouch()
  {
    _appState.currentLang = lang;
  }


} // class: SelectLangButton
