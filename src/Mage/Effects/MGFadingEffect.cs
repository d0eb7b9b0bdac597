/*
 * Defines the serializable fade and back-screen settings with default values; each class can copy
 * itself and reset itself to its defaults.
 */
using System;
using UnityEngine;

namespace Mage.Effects {

	//! @brief フェード効果設定用パラメータ(JSONの定義とあわせる)
	[System.Serializable]
	public class FadingParams
	{
	    //! フェード（発生する）時間（秒）
	    public float duration = 0.5f;

	    //! フェード効果モード（AppFadingMode）
	    public CyreDorFadingMode mode = CyreDorFadingMode.OutContinued;

	    //! フェード効果の色（A:マスク画面の最大透明度）
	    public Color color = Color.white;

	    //! フェード効果中のUI操作規制モードを自動設定
	    public bool isAutoSetUIViewMode = true;

	    //! @brief 設定通りのコピー(メンバーが多い場合はここを修正する)
	    public FadingParams ShallowCopy()
	    {
	        // All fields are value types, so MemberwiseClone gives a fully independent copy.
	        return ( FadingParams )this.MemberwiseClone();
	    }

	    //! @brief デフォルト値を設定する
	    public void SetDefaultValues()
	    {
	        // Color is not reset here, so a changed color survives SetDefaultValues.
	        duration = 0.5f;
	        mode = CyreDorFadingMode.OutContinued;
	        isAutoSetUIViewMode = true;
	    }
	};

	//! @brief バック画面設定用パラメータ(JSONの定義とあわせる)
	[System.Serializable]
	public class BackScreenParams
	{
	    //! バック画面の色
	    public Color color = new Color (0f,0f,0f, 0.67f);

	    //! @brief 設定通りのコピー(メンバーが多い場合はここを修正する)
	    public BackScreenParams ShallowCopy()
	    {
	        return ( BackScreenParams )this.MemberwiseClone();
	    }

	    //! @brief デフォルト値を設定する
	    public void SetDefaultValues()
	    {
	        // Holds the same value as the field initializer, so the two must be changed together.
	        color = new Color (0f,0f,0f, 0.67f);
	    }
	};
}
