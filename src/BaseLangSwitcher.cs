/*
 * Base MonoBehaviour for components that follow the UI language. Awake runs the subclass setup
 * hook, applies the current language once, and then subscribes to the language-change message.
 * OnDestroy unsubscribes.
 */
using UnityEngine;

public class BaseLangSwitcher : MonoBehaviour
{

  virtual protected void OnChangeLangUI(CyreDorUILang newLang)
  {
  }
  virtual protected void DoInitAwake()
  {
  }

  // Use this for initialization
  void Awake()
  {
    DoInitAwake();
    OnChangeLangUI(AppState.instance.currentLang);
    Messenger.AddListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", OnChangeLangUI);
  }
  void OnDestroy()
  {
    // Removal happens only while the message table still holds this event key.
    if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.LangUI"))
      Messenger.RemoveListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", OnChangeLangUI);
  }
}
