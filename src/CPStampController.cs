/*
 * Drives the cross-promotion stamp, a corner button that cycles through icons of promoted apps,
 * bounces now and then, and on tap opens the cross-promotion view or the developer's store page.
 * DoAwake parks the parent transform off-screen and subscribes to Messenger events. After
 * waitFramesInInit frames it calls InitStamp to place the stamp, loads the first icon and starts
 * BackgroundStampUpdater. That coroutine, the Messenger handlers and DoCreateCPView share
 * _stampEnabled, _stampShow and the Animator's isShowing, isBouncing and isDisable parameters.
 * Icons are loaded through CPStateController and cached per bundle in _iconCache.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using FullInspector;
using Mage.Effects;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class CPStampController : ButtonWidgetStd
{
	/// <summary>
	/// Animator parameter names; they must match the parameters in the stamp's Animator Controller.
	/// </summary>
	const string animIsShowing = "isShowing";
    const string animIsBouncing = "isBouncing";
    const string animIsDisable = "isDisable";
    [InspectorOrder(10), InspectorMargin(16), InspectorHeader ("Параметры поведения Марки:")]
	[InspectorCategory("Stamp")]
	public GameObject stamp;
    [InspectorOrder(10.1), InspectorCategory("Stamp"), InspectorComment(CommentType.None, "Родительский объект для UIView Cross-promotion (UIContainer)")]
    public GameObject parentUIView;
    [InspectorOrder(10.2), InspectorCategory("Stamp"), InspectorComment(CommentType.Info, "если parentUIView == null, инициализировать UIContainer, как родительский объект для Cross-promotion")]
    public bool forceUIContainer = true;
    [InspectorOrder(10.4)]
    [InspectorCategory("Stamp")]
    public Camera workCamera;
    /// <summary>
    /// Chosen in DoAwake from offset by the camera's aspect ratio and read only by InitStamp.
    /// </summary>
    [System.NonSerialized]
    private Vector3 _currentOffset;

    [HideInInspector]
    [SerializeField]
    private Dictionary<CyreDorAspectRatio, Vector3> _offset = null;
	[InspectorOrder(10.6), InspectorCategory("Stamp")]
	[InspectorComment(CommentType.None, "Смещении позиции префаба относительно угла отображения и уровень по Z"), ShowInInspector]
	[InspectorMargin(16)]
	public Dictionary<CyreDorAspectRatio, Vector3> offset
	{
		// Guarantees an AspectOthers entry of (-12, 74, 20), so DoAwake's fallback lookup always
		// finds a value even for an empty or inspector-cleared dictionary.
		get
		{
			if (_offset == null)
				_offset = new Dictionary<CyreDorAspectRatio, Vector3>();
			
			if (!_offset.ContainsKey(CyreDorAspectRatio.AspectOthers))
				_offset.Add(CyreDorAspectRatio.AspectOthers, new Vector3(-12f, 74f, 20f));
			
			return _offset;
		}
		set
		{
			_offset = value;
		}
	}

    [InspectorOrder(10.3), InspectorComment(CommentType.Info, "Список объектов которые отключаются при показе UIView Cross-promotion (для повышения fps)"), InspectorCategory("Stamp")]
    public GameObject[] deactivateObjects = new GameObject[0];
	// if true stamp move to left; else - to right
	[InspectorOrder(10.5), InspectorCategory("Stamp")]
	public bool leftAnchor = true;

	[InspectorOrder(11), InspectorCategory("Stamp")]
	[InspectorComment(CommentType.None, "Задержка при старте (в фреймах) перед инициализацией и запуском банера CPAppBanner")]
	public int waitFramesInInit = 30;
	[InspectorOrder(11.1), InspectorCategory("Stamp")]
	public float fadingOutTime = 0.5f;
    [InspectorOrder(11.2), InspectorCategory("Stamp")]
    public float fadingInTime = 0.5f;
    [InspectorOrder(11.3), InspectorCategory("Stamp")]
    public float timeInShown = 15f;
    [InspectorOrder(11.4), InspectorCategory("Stamp")]
    public float timeInHidden = 0.5f;
	[InspectorOrder(12), InspectorCategory("Stamp")]
	public bool resetIconInStampEvent = true;
    [InspectorOrder(12.5), InspectorCategory("Stamp")]
    [InspectorComment(CommentType.None, "Parental Gate на банере для других языков")]
	public bool useParentalGateForNoneSupportLang = true;
    [InspectorOrder(12.6), InspectorCategory("Stamp")]
    [InspectorComment(CommentType.None, "Всегда переходить на страницу разработчика")]
    public bool allwaysOpenDeveloperPage = false;
    [InspectorOrder(14), InspectorCategory("Stamp")]
    [InspectorShowIf("usingPlayMaker")]
    [InspectorTooltip("Отпралять сообщение в PM: MG_CP_OPEN_UIVIEW")]
    public bool broadcastDoTouchPMEvent = false;

    private GameObject _goIcon;
    private Transform _trfMove;
	/// <summary>
	/// _stampEnabled is cleared while the cross-promotion view is open, and _stampShow follows Show
	/// actions from the state controller.
	/// </summary>
	private bool _stampEnabled = true;
	private bool _stampShow = true;
	private Vector3 _visiblePosition;
	private AppState _appState;
	private CPStateController _stateController;
	private Animator _animator;
	private Renderer _goIconRenderer;
	/// <summary>
	/// Keyed by stamp bundle. It is cleared on mg_cpStampUpdate, so changed data is reloaded.
	/// </summary>
	private Dictionary<string, Texture2D> _iconCache = new Dictionary<string, Texture2D>();
	
	/// <summary>
	/// Loops forever. In each cycle it shows the stamp when stampState allows, waits a random part
	/// of timeInShown, triggers a bounce, and waits out the rest. It then hides the stamp for
	/// timeInHidden and, if still allowed, advances to the next stamp app and swaps the icon while
	/// hidden. With timeInShown 15 the bounce comes after 4.5 to 10.65 s, and the shown phase still
	/// lasts about 15 s.
	/// </summary>
	IEnumerator BackgroundStampUpdater()
	{
		float timeBounce = 1f;
		yield return new WaitForSeconds(0.2f);
		_stampShow = CPStateController.instance.stampState.show;
		while (true)
		{
			// While the animator is off or the stamp is hidden, the loop only waits a frame, so it
			// resumes as soon as both are back.
			if (_animator && _animator.enabled  && _stampShow)
			{
				if (_stampEnabled)
				{
					bool state = _stateController.stampState.show && _stateController.stampState.enabled;
					_animator.SetBool(animIsShowing, state);
					if (state)
					{
						timeBounce = Random.Range(0.3f * timeInShown, 0.71f * timeInShown);
						yield return new WaitForSeconds(timeBounce);
						if (_animator)
						{
							// If the animator was disabled or the stamp hidden during the wait,
							// the cycle restarts without bouncing or changing the icon.
							if (!_animator.enabled || !_stampShow)
							{
								yield return null;
								continue;
							}
							if (_animator && _stampEnabled)
							{
								_animator.SetTrigger(animIsBouncing);
								yield return null;
								yield return new WaitForSeconds(timeInShown - timeBounce);
							}
						}
					} else
					{
						yield return new WaitForSeconds(timeInHidden);
					}

					if (_animator)
					{
						if (!_animator.enabled)
							continue;
						if (_stampEnabled && _stateController.stampState.enabled)
						{
							_animator.SetBool(animIsShowing, false);
							yield return new WaitForSeconds(timeInHidden);
							// Rechecked after the hide delay because a tap or a Messenger event
							// may have changed these flags in the meantime.
							if (_stampEnabled && _stateController.stampState.enabled && _animator.enabled && _stampShow)
							{
								_stateController.appDataHolder.SetNextStampIdx(false);
								DoUpdateIcon();
							}
						}
					}
				}
				else 
				{
                    yield return new WaitForSeconds(0.5f);
				}
			} else
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Shows the holder's active stamp bundle as the icon. When the animator runs and a texture is
	/// already shown, nothing changes unless the base layer is in hiddenStamp or disabledStamp. A
	/// cached texture is reused; otherwise the image is loaded. On a black or null result with
	/// active updates pending, the controller resets its updates and loads once more, and this
	/// stamp is destroyed if the reset fails. Only first loads that succeed go into the cache.
	/// </summary>
	void DoUpdateIcon()
	{
		if (_goIcon == null) return;
		if (_animator != null && _animator.enabled && _goIconRenderer != null && _goIconRenderer.material.mainTexture != null)
		{
			AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
			if (!stateInfo.IsName("Base Layer.hiddenStamp") && !stateInfo.IsName("Base Layer.disabledStamp")) return;
		}

		 CP31AppDataHolder holder = _stateController.appDataHolder;
		if (holder == null)
			return;
		
		 string bundle = holder.ActiveStampBundle;
		if (string.IsNullOrEmpty(bundle))
			return;
		
		Texture2D texture2D = null;
		if (_iconCache.ContainsKey(bundle))
			texture2D = _iconCache[bundle];

		if (texture2D == null)
		{
			texture2D = _stateController.SmartLoadImage(bundle);
			if (texture2D == Texture2D.blackTexture || texture2D == null)
			{
				if (_stateController.activeUpdate > 0)
				{
					Debug.LogError(MgUnityExtension.AddTime("DoUpdateIcon: reset active updates"));

					if (_stateController.ResetUpdates())
					{
						holder = _stateController.appDataHolder;
						texture2D = _stateController.SmartLoadImage(holder.ActiveStampBundle);
					} else
					{
						// reset not work...
						Destroy(this.gameObject);
						return;
					}
				}
			} else
				_iconCache.Add (bundle, texture2D);
		}


		if (_goIconRenderer != null && texture2D != null)
		{
			_goIconRenderer.material.mainTexture = texture2D;
		}
	}
	
	/// <summary>
	/// Ignored until InitStamp has run.
	/// </summary>
	void OnStampUpdate()
	{
		if (__noneInitStamp)
			return;

		_iconCache.Clear();
		if (_stampEnabled && _animator != null)
		{
			DoUpdateIcon();
		}
	}

    /// <summary>
    /// Lets only one delayed icon update be pending at a time.
    /// </summary>
    private bool __canAsyncUpdateIcon = true;

	/// <summary>
	/// A Show action does something only when the value changes. The new value is stored even
	/// before init, so the updater loop sees it later. Hiding defers the icon update by 20 frames,
	/// which gives the animator time to move toward the hidden state that DoUpdateIcon requires.
	/// </summary>
	void OnStampAction(CPStampAction action, bool activeState)
	{
		switch (action)
		{
		case CPStampAction.Show:
			if (_stampShow != activeState)
			{
				_stampShow = activeState;
				if (__noneInitStamp)
					return;

				_animator.SetBool(animIsShowing, _stampShow);
				_stateController.appDataHolder.SetNextStampIdx(activeState && resetIconInStampEvent);
				if (_stampShow)
				{
					DoUpdateIcon();
				} else
				{
					if (__canAsyncUpdateIcon)
					{
						__canAsyncUpdateIcon = false;
						StartCoroutine(
							MgCoroutineHelper.WaitThenCallback(
								20, () => 
							   {
									DoUpdateIcon();
									__canAsyncUpdateIcon = true;
								}));			  
					}
				}
			}
			break;
		case CPStampAction.Enabled:
			if (__noneInitStamp)
				return;

			// An Enabled action maps to isDisable inverted.
			_animator.SetBool(animIsDisable, !activeState);
			break;
		}
	}

    private bool __noneInitStamp = true;
	/// <summary>
	/// While the cross-promotion view is shown, the stamp is hidden only if stampState is enabled.
	/// On close, canExecute is restored so the next tap is accepted again.
	/// </summary>
	void OnShowUIView(bool isShow)
	{
		if (__noneInitStamp)
			return;
		// disable/enable marks manually
		if (isShow)
		{
			if (_stateController.stampState.enabled)
			{
				_stampEnabled = false;
				if (_animator != null)
					_animator.SetBool(animIsShowing, false);
			}
		} else
		{
			widgetSettings.canExecute = true;
			if (!_stampEnabled)
			{
				_stampEnabled = true;
				if (_animator != null)
					_animator.SetBool(animIsShowing, true);
			}
		}
	}


	/// <summary>
	/// The main scenario is switched off before the listed objects are deactivated, and switched
	/// back on only after they are reactivated. Each broadcast happens only when the event has an
	/// entry in the Messenger table.
	/// </summary>
	protected void OnActiveMainObjects(bool isActive)
	{
		if (__noneInitStamp)
			return;
		if (!isActive && Messenger.eventTable.ContainsKey("mg_uiEnableMainScenario"))
			Messenger.Broadcast<bool>("mg_uiEnableMainScenario", false);

		if (deactivateObjects != null)
		{
			for (int idx = 0; idx < deactivateObjects.Length; idx++)
			{
				if (deactivateObjects[idx] != null)
					deactivateObjects[idx].SetActive(isActive);
			}
		}
        if (isActive && Messenger.eventTable.ContainsKey("mg_uiEnableMainScenario"))
            Messenger.Broadcast<bool>("mg_uiEnableMainScenario", true);
	}

	/// <summary>
	/// Same restore as the closing branch of OnShowUIView, for the separate after-close event.
	/// </summary>
	void OnAfterCloseUIView()
	{
		widgetSettings.canExecute = true;
		if (!_stampEnabled)
		{
			_stampEnabled = true;
			if (_animator != null)
				_animator.SetBool(animIsShowing, true);
		}
	}
	
	/// <summary>
	/// Refuses a tap while a UI view is shown or widgets are locked, while the stamp is bouncing or
	/// not settled in shownStamp, or when there are no apps for the current language.
	/// </summary>
	protected override bool DoBreakTouch()
	{
		bool result = _appState.isShowUIView || _appState.lockWidgets;
		if (!result)
		{
			if (_animator != null)
			{
				result = _animator.GetBool(animIsBouncing) || 
						!_animator.GetCurrentAnimatorStateInfo(0).IsName("shownStamp");
			}
			if (!result && _stateController.isEmptyAppListForCurrentLang)
				result = true;
		}
		return result;
	}
	
	protected override void DoTouch()
	{
		// canExecute stays false from DoCreateCPView until the view closes, which blocks a second
		// open.
		if (!widgetSettings.canExecute || _appState.isShowUIView || _appState.lockWidgets)
			return;
		
		string uiType = "CPStamp";
        Dictionary<string, object> data = new Dictionary<string, object>() {
            { "action", "touch" }
        };
		Analytics.CustomEvent(uiType, data);

        // This path always goes through the parental gate, whatever widgetSettings.parentalGate
        // says.
        if (allwaysOpenDeveloperPage)
        {
            _appState.parentalGateSvc.CreateUIView((MonoBehaviour p) =>
            {
                string uit = this.GetType().Name;
                Dictionary<string, object> dt = new Dictionary<string, object>() {
                    { "action", "openStore" }
                };
                Analytics.CustomEvent(uit, dt);
                Application.OpenURL(MgCommonUtils.GetAppsDevUri());
            });
            return;
        }

		CyreDorUILang lang = _appState.currentLang;
		// Languages without localization skip the cross-promotion view and go to the developer
		// page; useParentalGateForNoneSupportLang decides whether the gate is shown first.
		if (!CPStateController.isLocalization(lang))
		{
			if (useParentalGateForNoneSupportLang)
			{
				// Parental Gate
				_appState.parentalGateSvc.CreateUIView((MonoBehaviour p) => 
				{
					string uit = this.GetType().Name;
					Dictionary<string, object> dt = new Dictionary<string, object>() {
						{ "action", "openStore" }
					};
					Analytics.CustomEvent(uit, dt);
					Application.OpenURL(MgCommonUtils.GetAppsDevUri());
				});
			} else
            {
                string uit = this.GetType().Name;
                data = new Dictionary<string, object>() {
                    { "action", "openStore" }
                };
                Analytics.CustomEvent(uit, data);
                Application.OpenURL(MgCommonUtils.GetAppsDevUri());
            }
			return;
		}

		// Listeners hear this before the gate. If the gate is cancelled, mg_cpCancelCreateUIView
		// follows so they can undo.
		Messenger.Broadcast("mg_cpBeforeCreateUIView");
		if (widgetSettings.parentalGate)
		{
			// Disabling the animator also pauses BackgroundStampUpdater, which only waits frames
			// while the animator is off. Both gate outcomes turn it back on.
			if (_animator != null)
				_animator.enabled = false;
			_appState.parentalGateSvc.CreateUIView((MonoBehaviour p) => 
			{
				if (_animator != null)
				{
					_animator.enabled = true;
				}
				DoCreateCPView();
			},(MonoBehaviour r)=>
			{
				if (_animator != null)
					_animator.enabled = true;
				Messenger.Broadcast("mg_cpCancelCreateUIView");
			});
		} else
		{
			DoCreateCPView();
		}
	}
	
	/// <summary>
	/// Locks taps, hides the stamp, logs the open and fades the screen out. RoutineAction waits for
	/// the fade plus 0.1 s, broadcasts the request for the view under parentUIView, and starts the
	/// fade-in 0.1 s later. With the default 0.5 s fades, the request goes out 0.6 s after the tap
	/// and the fade-in starts at 0.7 s.
	/// </summary>
	void DoCreateCPView()
	{
		widgetSettings.canExecute = false;
		
		if (_stateController.stampState.enabled)
		{
			_stampEnabled = false;
			if (_animator != null)
				_animator.SetBool(animIsShowing, false);
		}
		
		string uiType = "CPStamp";
		Dictionary<string, object> data = new Dictionary<string, object>() {
			{ "action", "open" }
		};
		Analytics.CustomEvent(uiType, data);

        MgScreenFaderController.Run (CyreDorFadingMode.OutContinued, fadingOutTime);
        StartCoroutine (RoutineAction ());
    }

    IEnumerator RoutineAction()
    {
        yield return new WaitForSeconds (fadingOutTime + 0.1f);
		Messenger.Broadcast<GameObject>("mg_cpCreateUIView", parentUIView);
        yield return new WaitForSeconds(0.1f);
		MgScreenFaderController.Run(CyreDorFadingMode.In, fadingInTime);
    }
	
	/// <summary>
	/// Clearing __noneInitStamp first lets the Messenger handlers act from now on. The position
	/// starts from the world point of the screen's top-left or top-right corner. The offset for the
	/// aspect ratio is added on the left or subtracted on the right, and y is adjusted by twice the
	/// camera's height. Finally y is negated and both axes are moved by half the stamp renderer's
	/// size.
	/// </summary>
	void InitStamp()
	{
        __noneInitStamp = false;

        if (leftAnchor)
        {
            _visiblePosition = workCamera.ScreenToWorldPoint(new Vector3(0, Screen.height, 0));
            _visiblePosition.x += _currentOffset.x;
            _visiblePosition.y += _currentOffset.y - 2f * workCamera.transform.position.y;
            _visiblePosition.z = workCamera.transform.position.z + _currentOffset.z;
            _visiblePosition.Set(_visiblePosition.x + 0.5f * stamp.GetComponent<Renderer>().bounds.size.x, -_visiblePosition.y + 0.5f * stamp.GetComponent<Renderer>().bounds.size.y, _visiblePosition.z);
        } else
        {
            _visiblePosition = workCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

            _visiblePosition.x -= _currentOffset.x;
            _visiblePosition.y += _currentOffset.y - 2f * workCamera.transform.position.y;
            _visiblePosition.z = workCamera.transform.position.z + _currentOffset.z;

            _visiblePosition.Set(_visiblePosition.x - 0.5f * stamp.GetComponent<Renderer>().bounds.size.x, -_visiblePosition.y + 0.5f * stamp.GetComponent<Renderer>().bounds.size.y, _visiblePosition.z);
        }

        _trfMove.position = _visiblePosition;

        // Takes the enabled state from stampState, pushes it to the animator as isDisable, and
        // switches the animator on.
        _stampEnabled = _stateController.stampState.enabled;
        if (_animator != null)
        {
            _animator.SetBool(animIsDisable, !_stampEnabled);
            _animator.enabled = true;
        }
	}

	protected override void DoAwake ()
	{
		base.DoAwake ();

		_appState = AppState.instance;
        _stateController = CPStateController.instance;
        _stateController.ResetUIViewState();
        _trfMove = transform.parent;
        // Parked far off-screen until InitStamp sets the real position.
        _trfMove.position = new Vector3(8192f, -8192f, 0);

        _goIcon = gameObject.FindChild("icon");
        if (_goIcon != null)
            _goIconRenderer = _goIcon.GetComponent<Renderer>();

        if (workCamera == null)
            workCamera = Camera.main;

        if (parentUIView == null && forceUIContainer)
            parentUIView = _appState.uiContainer;

        if (stamp == null)
            stamp = gameObject.FindChild("stamp");

        // Listeners are added before the cp.disable check below.
        Messenger.AddListener("mg_cpStampUpdate", OnStampUpdate);
        Messenger.AddListener<bool>("mg_cpShowUIView", OnShowUIView);
        Messenger.AddListener("mg_cpAfterCloseUIView", OnAfterCloseUIView);
        Messenger.AddListener<CPStampAction, bool>("mg_cpStampAction", OnStampAction);
        Messenger.AddListener<bool>("mg_uiActiveMSObjects", OnActiveMainObjects);

        _animator = GetComponent<Animator>();

        if (AppSettings.instance.cp.disable)
        {
            Destroy(gameObject);
            return;
        }

        // Unknown aspect ratios fall back to AspectOthers. The offset getter has already created
        // that entry, so indexing _offset directly is safe.
        var aspectRatio = MgCommonUtils.GetAspectRatio(workCamera);
        if (!offset.ContainsKey(aspectRatio))
        {
            aspectRatio = CyreDorAspectRatio.AspectOthers;
        }
        _currentOffset = _offset[aspectRatio];

        // Waits waitFramesInInit frames, then places the stamp, shows its first icon and only then
        // starts the cycling loop.
        StartCoroutine(
            MgCoroutineHelper.WaitThenCallback (
                waitFramesInInit, () => {
                    InitStamp();						 
                    DoUpdateIcon();
					StartCoroutine(BackgroundStampUpdater());
                }));
	}
	
	/// <summary>
	/// Each listener is removed only if its event still has an entry in the Messenger table.
	/// </summary>
	protected override void DoDestroy ()
	{
		if(Messenger.eventTable.ContainsKey("mg_cpStampUpdate"))
			Messenger.RemoveListener("mg_cpStampUpdate", OnStampUpdate);
        if (Messenger.eventTable.ContainsKey("mg_cpShowUIView"))
            Messenger.RemoveListener<bool> ("mg_cpShowUIView", OnShowUIView);
        if (Messenger.eventTable.ContainsKey("mg_cpAfterCloseUIView"))
            Messenger.RemoveListener("mg_cpAfterCloseUIView", OnAfterCloseUIView);
        if (Messenger.eventTable.ContainsKey("mg_cpStampAction"))
            Messenger.RemoveListener<CPStampAction, bool> ("mg_cpStampAction", OnStampAction);
        if (Messenger.eventTable.ContainsKey("mg_uiActiveMSObjects"))
	        Messenger.RemoveListener<bool>("mg_uiActiveMSObjects", OnActiveMainObjects);
	}

}
