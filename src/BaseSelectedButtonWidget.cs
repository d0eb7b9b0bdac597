/*
 * Tints a renderer's material while the pointer is held on it, and runs DoAction when the pointer
 * is released over it. Init caches the material and its original _Color, either in Awake or, when
 * waitFrameBeforeInit is above zero, later through a coroutine. The mouse messages switch between
 * selectingColor and the cached colour. A release counts as a click only if the pointer has not
 * left the object since the press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseSelectedButtonWidget : MonoBehaviour {

	public Renderer renderObject;
	public int waitFrameBeforeInit = 0;
	public Color selectingColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	private Material _mat = null;
	private Color _baseColor = Color.white;
	private bool _isLeaveMouse = false;




	/// <summary>
	/// The press state is stored before the material checks, so clicks still work while no material
	/// is cached or it has no _Color.
	/// </summary>
	protected void SetSelectedState(bool isLeaveMouse) {
		
		this._isLeaveMouse = isLeaveMouse;
		if (this._mat == null) { 
			return;
		}
		if (! this._mat.HasProperty("_Color")) { 
			return;
		}

		if (isLeaveMouse) {
			this._mat.SetColor("_Color", this.selectingColor);
		} else {
			this._mat.SetColor("_Color", this._baseColor);
		}

	}

	protected virtual void DoAction() {
	}

	private void TouchAction() {

		MgAudioHelper.Click();
		this.DoAction();

		this.SetSelectedState(false);
	}

	private void Init() {

		if (this.renderObject == null) {
			this.renderObject = this.gameObject.GetComponent<Renderer>();
		}
		if (this.renderObject != null) {
			this._mat = this.renderObject.material;
		} else {
			this._mat = null;
		}

		if (this._mat != null && this._mat.HasProperty("_Color")) {
			this._baseColor = this._mat.GetColor("_Color");
		}

	}

	protected virtual void Awake () {
		if (this.waitFrameBeforeInit <= 0) {
			this.Init();
		} else {
			IEnumerator coroutine = MgCoroutineHelper.WaitThenCallback(this.waitFrameBeforeInit, delegate () {
				
				this.Init();

			});

			StartCoroutine(coroutine);
		}
		
	}

	private void OnMouseDownMT() {
		this.SetSelectedState(true);
	}

	private void OnMouseExitMT() {
		this.SetSelectedState(false);
	}

	private void OnMouseUpAsButtonMT() {
		if (this._isLeaveMouse) {
			this.TouchAction();
		}
	}

}
