/*
 * Base for touchable widgets: mouse messages lead to a guarded Touch, an optional wobble scale
 * animation and the subclass hook DoTouch, which runs at once, when the wobble ends or after a
 * delay. A static counter shared by all instances tracks touches in progress, so ignoreMultiTouch
 * can reject overlapping presses. Finishing or abandoning a touch decrements it and clamps it at
 * zero. LateUpdate drives ReactionEffect each frame while the wobble runs, then eases the scale
 * back over afterTouchSkipFrames frames.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using FullInspector;

public class ButtonWidgetStd : MonoBehaviour {

	/// <summary>
	/// Настройки виджета-кнопки
	/// </summary>
	public ButtonWidgetSettings widgetSettings;




	#region AUDIO_TOUCH

	/// <summary>
	/// _isWidgetTouch stays true from Touch until LateUpdate ends the ease-back;
	/// _isWidgetTouchComplete becomes true once DoTouch has been reached or the touch abandoned.
	/// </summary>
	protected bool _isWidgetTouch = false;
	protected bool _isWidgetTouchComplete = true;
	protected int _countFrame = 0;

	private Vector3 _initialScale = Vector3.one;
	private Vector3 _selectedScale = Vector3.one;

	private Vector3 _deltaScale = Vector3.zero;

	[Serializable]
	public class ButtonWidgetSettings : BaseObject {

		#region INSPECTOR_SETTINGS

		/// <summary>
		/// Основной виджет ассоциированный с данной кнопкой
		/// </summary>
		[InspectorOrder(1f)]
		public GameObject widget;

		/// <summary>
		/// Для просмотра collider-a расчитываемый автоматически в awake()
		/// </summary>
		[NonSerialized, HideInInspector]
		public Collider widgetCollider;

		[InspectorOrder(1.1f)]
		public bool parentalGate = true;

		[InspectorOrder(1.2f)]
		public bool isAudioEffect = true;

		[InspectorOrder(1.3f)]
		public bool useMouseDown = false;

		[InspectorHidePrimary, SerializeField]
		protected bool _canExecute = true;

		[InspectorOrder(1.4f), ShowInInspector]
		public bool canExecute {
			get {
				return _canExecute;
			}
			set {
				_canExecute = value;
				// Setting canExecute also toggles the collider, so a disabled button stops getting
				// mouse events; before Awake caches widgetCollider only the flag changes.
				if (widgetCollider != null) {
					widgetCollider.enabled = value;
				}
			}
		}		

		[InspectorOrder(1.5f)]
		[InspectorComment("Wobble effect при нажатии"), InspectorMargin(8)]
		public bool isTouchEffect = true;

		/// <summary>
		/// Настройки эффекта анимации
		/// </summary>
		[InspectorOrder(1.6f), InspectorShowIf("isTouchEffect")]
		public TouchEffectParameters touchEffect;

		/// <summary>
		/// Дополнительные параметры синхронизации touch
		/// </summary>
		[InspectorOrder(2f), InspectorMargin(12)]
		[InspectorComment(CommentType.None, "Дополнительные параметры синхронизации touch")]
		public bool showAdvncedMode = false;

		/// <summary>
		/// Frames used to ease the widget back after a touch; 0 snaps it to the initial scale on
		/// the next LateUpdate.
		/// </summary>
		[InspectorOrder(2.1f), InspectorShowIf("showAdvncedMode")]
		public int afterTouchSkipFrames = 0;
		[InspectorOrder(2.2f), InspectorShowIf("showAdvncedMode")]
		public bool ignoreMultiTouch = true;
		[InspectorOrder(2.3f), InspectorShowIf("showAdvncedMode")]
		public bool asyncTouch = false;
		/// <summary>
		/// With asyncTouch and isTouchEffect, DoTouch runs after this wait through WaitThenCallback
		/// instead of when the wobble ends; 0 or less runs it at once.
		/// </summary>
		[InspectorOrder(2.35f), InspectorShowIf("showAdvncedMode")]
		public int asyncFrameRunTouch = 2;

		#endregion
	}

	protected static int __countTouchInProcess = 0;
	public static void ResetTouchInProcess() {
		__countTouchInProcess = 0;
	}
	public static int countTouchInProcess {
		get {
			return __countTouchInProcess;
		}
	}
	public bool isWidgetTouch {
		get {
			return this._isWidgetTouch;
		}
	}
	public bool isWidgetTouchComplete {
		get {
			return this._isWidgetTouchComplete;
		}
	}

	public void RefreshWidgetScale() {
		this._initialScale = this.widgetSettings.widget.transform.localScale;
		this._selectedScale = this._initialScale;
		this._deltaScale = Vector3.zero;
	}

	public void UpdateWidgetScale(Vector3 widgetLocalScale) {
		this.widgetSettings.widget.transform.localScale = widgetLocalScale;
		// force update
		this.RefreshWidgetScale();
	}

	#endregion





	#region VIRTUAL_METHODS

	protected virtual void DoAwake() {
	}

	protected virtual void DoStart() {
	}

	protected virtual bool DoBreakTouch() {
		return !this.widgetSettings.canExecute;
	}

	protected virtual void DoTouch() {
	}

	protected virtual void DoDestroy() {
	}

	#endregion





	#region PROTECTED_METHODS

	/// <summary>
	/// The global multi-touch gate and this widget's unfinished touch are checked before
	/// DoBreakTouch, and the click sound plays only once all three checks pass.
	/// </summary>
	protected void Touch() {

		// дополнительная синхронизация нажатия
		if (this.widgetSettings.ignoreMultiTouch && ButtonWidgetStd.__countTouchInProcess > 0) {
			return;
		}
		if (this._isWidgetTouch && !this._isWidgetTouchComplete) {
			return;
		}

		// доп-но обрабатываем нажатие
		if (this.DoBreakTouch()) {
			return;
		}

		// play audio effect for click
		if (this.widgetSettings.isAudioEffect) {
			MgAudioHelper.Click();
		}

		this._isWidgetTouch = true;
		this._isWidgetTouchComplete = false;
		// Counted before DoTouch can run; ReactionEffect, the branch below, OnDisable or OnDestroy
		// give it back.
		ButtonWidgetStd.__countTouchInProcess++;

		if (this.widgetSettings.isTouchEffect) {

			this._initialScale = this.widgetSettings.widget.transform.localScale;
			this._startTime = Time.time;
			this._isReaction = true;

			if (this.widgetSettings.asyncTouch) {
				// touch через промежуток во времени (для того, чтобы анимация успевала за игровым процессом)
				if (this.widgetSettings.asyncFrameRunTouch <= 0) {
					this.DoTouch();
				} else {
					IEnumerator coroutine = MgCoroutineHelper.WaitThenCallback(this.widgetSettings.asyncFrameRunTouch, delegate () {
					
						this.DoTouch();
					
					});
					StartCoroutine(coroutine);
				}
			}

		} else {
			
			// Without the wobble, the touch starts and completes within this call.
			this.DoTouch();
			this._isWidgetTouchComplete = true;
			ButtonWidgetStd.__countTouchInProcess--;
			if (ButtonWidgetStd.__countTouchInProcess < 0) {
				ButtonWidgetStd.__countTouchInProcess = 0;
			}

		}

	}

	protected void ReactionEffect() {

		// t is the elapsed time as a fraction of the duration, e.g. 0.15 s into a 0.3 s effect
		// gives 0.5. WobbleReaction adjusts extraScale, which starts as the base scale times
		// touchEffect.extraScale, and its return value decides whether the reaction goes on.
		Vector3 extraScale = Vector3.Scale(this._initialScale, this.widgetSettings.touchEffect.extraScale);
		float t = (Time.time - this._startTime) / this.widgetSettings.touchEffect.duration;

		this._isReaction = widgetSettings.touchEffect.WobbleReaction(t, ref extraScale);

		if (this._isReaction) {

			// reaction
			if (this.widgetSettings.widget) {
				this.widgetSettings.widget.transform.localScale = extraScale;
			}

		} else {

			// The scale left over when the wobble ends is split across afterTouchSkipFrames, so
			// LateUpdate can remove one slice per frame. For example, an extra 0.2 over 4 frames
			// gives 0.05 per frame. With 0 frames the full difference is kept, but LateUpdate
			// snaps to the initial scale instead.
			this._deltaScale = this.widgetSettings.widget.transform.localScale - this._initialScale;
			if (this.widgetSettings.afterTouchSkipFrames > 0) {
				this._deltaScale = (1f / this.widgetSettings.afterTouchSkipFrames) * this._deltaScale;
			}

			if (!this.widgetSettings.asyncTouch) {
				this.DoTouch();
			}
			this._isWidgetTouchComplete = true;

			ButtonWidgetStd.__countTouchInProcess--;
			if (ButtonWidgetStd.__countTouchInProcess < 0) {
				ButtonWidgetStd.__countTouchInProcess = 0;
			}

		}

	}

	#endregion





	#region MONO_BEHAVIOUR

	private bool _isReaction = false;
	private float _startTime = 0;
	private bool _isLeaveMouse = false;

	/// <summary>
	/// The widget defaults to this object, and the collider is cached before DoAwake, so canExecute
	/// can toggle it and subclasses see both set.
	/// </summary>
	private void Awake()
	{
		this._countFrame = 0;
		this._isWidgetTouch = false;
		this._isWidgetTouchComplete = true;

		// for self effect when touch (default behaviour)
		if (this.widgetSettings.widget == null) {
			this.widgetSettings.widget = this.gameObject;
		}

		this.widgetSettings.widgetCollider = this.gameObject.GetComponent<Collider>();
		this._initialScale = this.widgetSettings.widget.transform.localScale;
		this._selectedScale = this._initialScale;

		this.DoAwake();
	}

	private void Start()
	{
		this._initialScale = this.widgetSettings.widget.transform.localScale;
		this._selectedScale = this._initialScale;
		this.DoStart();
	}

	private void OnMouseDownMT() {

		if (!this.widgetSettings.canExecute) {
			return;
		}

		// useMouseDown fires the touch on press; otherwise the press only shrinks the widget to
		// selectedScale, and OnMouseUpAsButtonMT fires the touch on release.
		if (this.widgetSettings.useMouseDown) {
			this.Touch ();
		} else {
			this._selectedScale = Vector3.Scale(this._initialScale, this.widgetSettings.touchEffect.selectedScale);
			if (widgetSettings.widget) {
				this.widgetSettings.widget.transform.localScale = this._selectedScale;
			}
		}

		this._isLeaveMouse = true;

	}

	private void OnMouseExitMT() {

		// The resting scale is restored on exit unless a wobble is running, which this would cut
		// off; clearing _isLeaveMouse cancels the pending release.
		if (!this.widgetSettings.useMouseDown && !this._isReaction) {
			if (widgetSettings.widget) {
				this.widgetSettings.widget.transform.localScale = this._initialScale;
			}
		}

		this._isLeaveMouse = false;

	}

	private void OnMouseUpAsButtonMT() {
		if (!this.widgetSettings.useMouseDown && this._isLeaveMouse) {
			if (widgetSettings.widget) {
				this.widgetSettings.widget.transform.localScale = this._initialScale;
			}
			this.Touch();
		}
	}

	private void LateUpdate()
	{
		if (this._isWidgetTouch && this._isWidgetTouchComplete) {
			// The ease-back removes one _deltaScale slice per frame until afterTouchSkipFrames
			// frames have passed, then it snaps to the initial scale and clears _isWidgetTouch.
			if (this._countFrame >= this.widgetSettings.afterTouchSkipFrames) {
				this._countFrame = 0;
				this._isWidgetTouch = false;
				if (widgetSettings.widget) {
					this.widgetSettings.widget.transform.localScale = this._initialScale;
				}

			} else {

				this.widgetSettings.widget.transform.localScale = this.widgetSettings.widget.transform.localScale - this._deltaScale;
				this._countFrame++;

			}
		}

		if (this._isReaction) {
			this.ReactionEffect();
		}
	}

	// a widget hidden during its reaction ends that touch, as its coroutines and LateUpdate stop
	private void OnDisable() {

		if (!this._isWidgetTouchComplete) {
			this._isWidgetTouchComplete = true;
			this._isReaction = false;
			ButtonWidgetStd.__countTouchInProcess--;
			if (ButtonWidgetStd.__countTouchInProcess < 0) {
				ButtonWidgetStd.__countTouchInProcess = 0;
			}
		}
	}

	private void OnDestroy() {

		if (!this._isWidgetTouchComplete) {
			ButtonWidgetStd.__countTouchInProcess--;
			if (ButtonWidgetStd.__countTouchInProcess < 0) {
				ButtonWidgetStd.__countTouchInProcess = 0;
			}
		}

		this.DoDestroy();
	}

	#endregion

}
