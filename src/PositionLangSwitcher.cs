/*
 * Moves this object to a per-language local position taken from the inspector dictionary.
 * Languages without an entry use a default position.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class PositionLangSwitcher : BaseLangSwitcherFI {

	[System.Serializable]
	public class PositionLangSwitcherSettings
	{
	  [InspectorComment(CommentType.None, "localPosition для активного языка. None - как значение поумолчанию.")]
	  public Dictionary<CyreDorUILang, Vector3> positions;
	}

	public PositionLangSwitcherSettings localPositions;
	private Vector3 _defLocalPosition = Vector3.zero;


	protected override void OnChangeLangUI(CyreDorUILang newLang)
	{
		this.transform.localPosition = localPositions.positions.SafeGet<CyreDorUILang, Vector3>(newLang, _defLocalPosition);
	}

  protected override void DoInitAwake()
  {
    // The none entry is the default. Without it, the default language's entry is read by indexer,
    // so that key must exist.
    if (localPositions.positions.ContainsKey(CyreDorUILang.none))
      _defLocalPosition = localPositions.positions[CyreDorUILang.none];
    else
      _defLocalPosition = localPositions.positions[AppState.instance.defaultLang];

    this.transform.localPosition = localPositions.positions.SafeGet<CyreDorUILang, Vector3>(AppState.instance.currentLang, _defLocalPosition);

  }
}
