/*
 * Toggles renderers per UI language. Renderers in the activate set are enabled only for their own
 * language, and those in the deactivate set are enabled for every language except their own.
 * DoInitAwake collects the Renderer components from the configured objects once, and each language
 * change just flips their enabled flags.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RendererLangSwitcher : BaseLangSwitcherFI {


  [System.Serializable]
  public class RendererLangSwitcherSettings
  {
    [InspectorComment(CommentType.None, "Словарь объектов из которого рендерится объект для активного языка")]
    public Dictionary<CyreDorUILang, GameObject> activateRendererCurrLang;

    [InspectorComment(CommentType.None, "Словарь объектов из которого рендерятся объекты для неактивных языков")]
    public Dictionary<CyreDorUILang, GameObject> deactivateRendererCurrLang;
  }

  [InspectorHeader("Параметры Lang Switcher:")]
  [InspectorMargin(16)]
  public RendererLangSwitcherSettings settings;

  /// <summary>
  /// Filled in DoInitAwake and not serialized. Entries whose object is null or has no Renderer are
  /// skipped.
  /// </summary>
  [System.NonSerialized]
  private Dictionary<CyreDorUILang, Renderer> _activateRenderers = new Dictionary<CyreDorUILang, Renderer>();
  [System.NonSerialized]
  private Dictionary<CyreDorUILang, Renderer> _deactivateRenderers = new Dictionary<CyreDorUILang, Renderer>();


  override protected void OnChangeLangUI(CyreDorUILang newLang)
	{
    foreach (var pair in _activateRenderers)
    {
      // Example: with entries for languages A and B, switching to A enables A's renderer and
      // disables B's.
      pair.Value.enabled = (pair.Key == newLang);
    }
    foreach (var pair in _deactivateRenderers)
    {
      pair.Value.enabled = (pair.Key != newLang);
    }
	}


  override protected void DoInitAwake()
  {
    if (settings.activateRendererCurrLang != null)
    {
      foreach (var pair in settings.activateRendererCurrLang)
      {
        if (pair.Value != null)
        {
          var r = pair.Value.GetComponent<Renderer>();
          if (r != null)
            _activateRenderers.Add(pair.Key, r);
        }
      }
    }

    if (settings.deactivateRendererCurrLang != null)
    {
      foreach (var pair in settings.deactivateRendererCurrLang)
      {
        if (pair.Value != null)
        {
          var r = pair.Value.GetComponent<Renderer>();
          if (r != null)
            _deactivateRenderers.Add(pair.Key, r);
        }
      }
    }
    
  }
}
