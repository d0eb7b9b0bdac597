/*
 * Keeps one GameObject per UI language, taken from an inspector dictionary, active and deactivates
 * the rest whenever the language changes.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;

public class ObjectLangSwitcher : BaseLangSwitcherFI {

  [System.Serializable]
  public class ObjectLangSwitcherSettings
  {
    [InspectorComment("словарь локализации объектов")]
    [InspectorMargin(18)]
    public Dictionary<CyreDorUILang, GameObject> langObjects;

    [InspectorTooltip("Использовать режим uni выбора объекта (язык none в langObject) для языков с неполной локализацией")]
    public bool uniMode;
  }

  [InspectorHeader("Параметры Lang Switcher:")]
  [InspectorMargin(16)]
  public ObjectLangSwitcherSettings settings;

  private CyreDorUILang _curentLang;

  override protected void OnChangeLangUI(CyreDorUILang newLang)
  {
    if (settings.langObjects == null)
      return;

    // A repeated language is skipped, except none, which is always reapplied.
    if (_curentLang == newLang && newLang != CyreDorUILang.none)
      return;

    // In uni mode a language missing from the dictionary falls back to the none entry; otherwise
    // it falls back to the default language from the app settings.
    if (settings.uniMode)
    {
      _curentLang = settings.langObjects.ContainsKey(newLang) ? newLang : CyreDorUILang.none;
    }
    else
    {
      _curentLang = settings.langObjects.ContainsKey(newLang) ? newLang : AppSettings.instance.ui.defaultLang;
    }

    // All entries are hidden first, so only one stays active.
    foreach (var lang in settings.langObjects.Keys)
    {
      if (settings.langObjects[lang] != null)
        settings.langObjects[lang].SetActive(false);
    }


    // If the chosen key is still absent, the none entry is shown when it exists.
    if (settings.langObjects.ContainsKey(_curentLang))
    {
      if (settings.langObjects[_curentLang] != null)
        settings.langObjects[_curentLang].SetActive(true);
    }
    else
    {
      if (settings.langObjects.ContainsKey(CyreDorUILang.none) && settings.langObjects[CyreDorUILang.none] != null)
        settings.langObjects[CyreDorUILang.none].SetActive(true);
    }
  }
}
