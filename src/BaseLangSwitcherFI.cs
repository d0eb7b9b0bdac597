/*
 * Works like BaseLangSwitcher but builds on a FullInspector-serialized behaviour. base.Awake runs
 * first, followed by setup, the first language apply and the subscription, which OnDestroy undoes.
 */
using UnityEngine;
using FullInspector;

public class BaseLangSwitcherFI : BaseBehavior<FullInspector.FullSerializerSerializer>
{

  virtual protected void OnChangeLangUI(CyreDorUILang newLang)
  {
  }
  virtual protected void DoInitAwake()
  {
  }

  // Use this for initialization
  protected override void Awake()
  {
    base.Awake();
    DoInitAwake();
    OnChangeLangUI(AppState.instance.currentLang);
    Messenger.AddListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", OnChangeLangUI);
  }
  void OnDestroy()
  {
    if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.LangUI"))
      Messenger.RemoveListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", OnChangeLangUI);
  }
}
