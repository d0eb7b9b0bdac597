using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FullInspector;


[DisallowMultipleComponent]

public class HScrollProxyWidget : MonoBehaviour {

	/// <summary>
	/// Законы для перемещения элементов в скрол-виджете
	/// </summary>
	[Serializable]
	public enum TypeMoving
	{
		Power = 0,
		PowerInOut,
		Sin,
		CircIn = 7,
		CircOut,
		CircInOut,
		SineIn,
		SineOut,
		SineInOut,
		BackIn,
		BackOut,
		BackInOut
	} // public enum TypeMoving


	/// <summary>
	/// Параметры перемещения элементов в скрол-виджете
	/// </summary>
	[Serializable]
	public class MovingData: BaseObject
	{
		/// <summary>
		/// Тип движения элементов в ленте
		/// </summary>
		public TypeMoving type = TypeMoving.CircOut;

		/// <summary>
		/// Минимальное время перемещения.
		/// </summary>
		public float minTime = 0.4f;

		/// <summary>
		/// Максимальное время перемещения 1 элемента.
		/// </summary>
		public float maxTime = 0.8f;

		/// <summary>
		/// Шаг увеличения времени при перемещении нескольких элементов.
		/// </summary>
		public float stepTime = 0.1f;

		/// <summary>
		/// Степень в законе перемещения "Power".
		/// </summary>
		[InspectorShowIf("isPower")]
		[InspectorTooltip("Степень для законов движения: 'Power'")]
		public float power = 0.5f; 
		private bool isPower
		{
			get { return type == TypeMoving.Power || type == TypeMoving.PowerInOut; }
		}

		/// <summary>
		/// Амплитуда в законе перемещения "Sin"
		/// </summary>
		[InspectorShowIf("isSin")]
		[InspectorTooltip("Амплитуда для законов движения: 'Sin'")]
		public float amplitude = 1.0f;
		private bool isSin
		{
			get { return type == TypeMoving.Sin; }
		}

		/// <summary>
		/// Коэффициент для перемещения "Back"
		/// </summary>
		[InspectorShowIf("isBack")]
		[InspectorTooltip("Коэффициент для закона движения 'Back'")]
		public float backCoef = 1.5f;
		private bool isBack
		{
			get { return type == TypeMoving.BackIn || type == TypeMoving.BackOut || type == TypeMoving.BackInOut; }
		}
	} //public class MovingData: BaseObject

	/// <summary>
	/// Параметры объектов для тапа.
	/// </summary>
	[Serializable]
	public class TapData: BaseObject
	{
		/// <summary>
		/// Объект для тапа слева.
		/// </summary>
		public GameObject[] tapLeft;
		/// <summary>
		/// Объект для тапа в центре.
		/// </summary>
		public GameObject[] tapCenter;
		/// <summary>
		/// Объект для тапа справа.
		/// </summary>
		public GameObject[] tapRight;

	} //public class TapData: BaseObject

	/// <summary>
	/// Параметры bound-frame для TouchKit.
	/// </summary>
	[Serializable]
	public class BoundFrameData: BaseObject
	{
		/// <summary>
		/// Области для свайпов и пэнов.
		/// </summary>
		public Dictionary<CyreDorAspectRatio, Bounds> toPanFrame;
		
		/// <summary>
		/// Область для тапов.
		/// </summary>
		public Dictionary<CyreDorAspectRatio, Bounds> toTapFrame;
	} //public class BoundFrameData: BaseObject

	/// <summary>
	/// Параметры скрола
	/// </summary>
	[Serializable]
	public class HScrollSettings: BaseObject
	{
		// paremeters for playMaker
		private const bool usingPlayMaker = false;

		[InspectorComment(CommentType.None, "Закон перемещения объектов")]
		[InspectorTooltip("Тип и параметры анимирования перемещения объектов")]
		[InspectorMargin(18)]
		[InspectorOrder(1)]
		public MovingData moving;

		[InspectorOrder(2)]
		[InspectorTooltip("Объекты для тапа")]
		[InspectorMargin(18)]
		[InspectorComment(CommentType.None, "Объекты для тапа")]
		public TapData tapObjects;

		[InspectorMargin(18)]
		[InspectorOrder(2.5f)]
		[InspectorComment(CommentType.None, "Области BoundaryFrame для TouchKit")]
		public BoundFrameData boundFrameData;
		
		[InspectorComment(CommentType.Info, "Список объектов, коллайдеры которых создают зоны игнорируемые TouchKit")]
		[InspectorTooltip("Список объектов, коллайдеры которых создают зоны игнорируемые TouchKit")]
		[InspectorOrder(3)]
		[InspectorMargin(18)]
		public GameObject[] tkIgnoreBounds;

		[UnityEngine.SerializeField]
		[HideInInspector()]
		private Dictionary<CyreDorAspectRatio, float> _itemDistanceByAspect;
		private float _itemDistance = 0.0f;
		/// <summary>
		/// Расстояние между элементами в ленте.
		/// </summary>
		[ShowInInspector]
		[InspectorComment(CommentType.Info, "Расстояние между элементами в ленте")]
		[InspectorTooltip("Расстояние между элементами в ленте")]
		[InspectorOrder(6.1f)]
		[InspectorMargin(18)]
		public Dictionary<CyreDorAspectRatio, float> ItemDistanceByAspect
		{
			get
			{
				if (_itemDistanceByAspect == null)
				{
					_itemDistanceByAspect = new Dictionary<CyreDorAspectRatio, float>();
				} //if (_itemDistanceByAspect == null)
				if ( !  _itemDistanceByAspect.ContainsKey(CyreDorAspectRatio.AspectOthers))
				{
					_itemDistanceByAspect.Add(CyreDorAspectRatio.AspectOthers, _itemDistance);
				} //if (_itemDistanceByAspect.ContainsKey(CyreDorAspectRatio.AspectOthers))
				return _itemDistanceByAspect;
			}
			set
			{
				_itemDistanceByAspect = value;
			}
		}

		//*** параметры для работы с play-maker
		[InspectorName("PMUsingMultiplyItemsInEventPaterns")]
		[InspectorTooltip("playMakerUsingMultiplyItemsInEventPaterns")]
		[InspectorShowIf("usingPlayMaker")]
		[InspectorOrder(0.1f)]
		public bool playMakerUsingMyltiplyItemsInEventPaterns = true;

		[InspectorName("PMTapEventPatern")]
		[InspectorOrder(0.2f)]
		[InspectorTooltip("playMakerTapEventPatern")]
		[InspectorShowIf("usingPlayMaker")]
		public string playMakerTapEventPatern = "UI_SP_TAP_ACTIVE_OBJECT_";

		[InspectorOrder(0.3f)]
		[InspectorTooltip("playMakerMoveItemsEventPatern")]
		[InspectorShowIf("usingPlayMaker")]
		[InspectorName("PMMoveItemsEventPatern")]
		public string playMakerMoveItemsEventPatern = "UI_SP_MoveItems_";

		[InspectorTooltip("playMakerMoveFinishedEvent")]
		[InspectorName("PMMoveFinishedEvent")]
		[InspectorOrder(0.4f)]
		[InspectorShowIf("sendMoveFinishedEventPM")]
		public string playMakerMoveFinishedEvent = "UI_SP_MoveFinished";
		private bool sendMoveFinishedEventPM
		{
			get{return false;}
		} // private bool sendMoveFinishedEventPM

		/// <summary>
		/// Отпралять сообщение, когда перемещение объекта в ленте завершено.
		/// </summary>
		[InspectorTooltip("Отпралять сообщение, когда движение завершено")]
		[InspectorOrder(0.9f)]
		public bool sendMoveFinishedEvent = false;
		//***

		/// <summary>
		/// Чувствительность TouchKit к малому отклонению.
		/// </summary>
		[InspectorComment(CommentType.Info, "Чувствительность PanTouchKit к короткому толканию для перемещения одного элемента")]
		[InspectorMargin(10)]
		[InspectorOrder(4)]
		public float thresholdShortPush = 12.0f;

		/// <summary>
		/// Коэф-нт замедления скорости свайпа TouchKit
		/// </summary>
		[InspectorComment(CommentType.Info, "Коэф-нт замедления скорости swipe TouchKit")]
		[InspectorMargin(12)]
		[InspectorOrder(4.1f)]
		public float scaleSwipeVelocity = 0.5f;

		/// <summary>
		/// Время, за которое swipe будет обрабатыватся Touch-Kit
		/// </summary>
		[InspectorComment(CommentType.None, "Макс. время для swipe который будет обрабатыватся")]
		[InspectorOrder(4.2f)]
		public float timeSwipeReaction = 0.25f;

		/// <summary>
		/// Время, через которое детектится LongTap
		/// </summary>
		[InspectorComment(CommentType.Info, "Время через которое срабатывает LongTap (пролистывание при зажатом контроле)")]
		[InspectorMargin(12)]
		[InspectorOrder(4.3f)]
		public float durationLongTap = 0.5f;

		/// <summary>
		/// Коэф-нт скорости движения при LongTap
		/// </summary>
		[InspectorComment(CommentType.None, "Коэф-нт скорости движения при LongTap для TouchKit")]
		[InspectorOrder(4.4f)]
		public float scaleLongTapVelocity = 2f;

		/// <summary>
		/// Использовать флаг appStste.LockWidget для блокировки TouchKit
		/// </summary>
		[InspectorComment(CommentType.Info, "Обрабатывать состояние флага appState.lockWidgets")]
		[InspectorMargin(10)]
		[InspectorOrder(5)]
		public bool detectLockWidgets = true;

		/// <summary>
		/// Ширина элемента в ленте
		/// </summary>
		[InspectorComment(CommentType.Warning, "Ширина элемента в ленте scroll")]
		[InspectorMargin(12)]
		[InspectorOrder(6)]
		public float itemWidth = 600.0f;
	} // public class HScrollSettings

	private const float PI05 = 1.5707963268f;

	// камера GUI
	[Tooltip("Камера для расчетов позиций")]
	public Camera workCamera;

	[Header("Параметры HScroll:")]
	public HScrollSettings settings;

	/// <summary>
	/// Позиция элемента в ленте, когда он в "активной" области.
	/// </summary>
	private Vector3 _zeroPosition = Vector3.zero;

	/// <summary>
	/// Глобальный стейт
	/// </summary>
	private AppState _appState;

	/// <summary>
	/// Необходимо для работы с Raycast для Touch-коллеров
	/// </summary>
	private float _colliderDistance = 1000.0f;
	/// <summary>
	/// Коллайдеры игнорируемые TouchKit
	/// </summary>
	private List<Collider> _tkIgnoreBoundsCollider = new List<Collider>();

	/// <summary>
	/// Коллайдеры для тапа слева
	/// </summary>
	private List<Collider> _tapLeftCollider = new List<Collider>();
	/// <summary>
	/// Коллайдеры для тапа в центре
	/// </summary>
	private List<Collider> _tapCenterCollider = new List<Collider>();
	/// <summary>
	/// Коллайдеры для тапа справа
	/// </summary>
	private List<Collider> _tapRightCollider = new List<Collider>();

	/// <summary>
	/// Активный аспект приложения
	/// </summary>
	private CyreDorAspectRatio _activeAspect;

	/// <summary>
	/// Функция для перемещения 1-го элемента
	/// </summary>
	private Func<Vector3, Vector3, float, Vector3> _Fmoving;
	/// <summary>
	/// Ширина элемента + отступ
	/// </summary>
	private float _itemDistance;
	private float _itemWFull;

	/// <summary>
	/// Жест Tap для TouchKit
	/// </summary>
	private TKTapRecognizer _tapRecognizer;
	/// <summary>
	/// Жест Swipe для TouchKit
	/// </summary>
	private TKSwipeRecognizer _swipeRecognizer;
	/// <summary>
	/// Жест Pan для TouchKit
	/// </summary>
	private TKPanRecognizer _panRecognizer;
	/// <summary>
	/// Жест LongPress для TouchKit
	/// </summary>
	private TKLongPressRecognizer _longPressRecognizer;


	/// <summary>
	/// Блоктировка для Tap (обрабатывается только 1 переход)
	/// </summary>
	private bool _tapLock;
	/// <summary>
	/// Включено перемещение элементов
	/// </summary>
	private bool _moveItems;
	/// <summary>
	/// Включено перемещение одного элемента.
	/// </summary>
	private bool _itemMoving;
	/// <summary>
	/// Включено плавное перемещение
	/// </summary>
	private bool _smoothMoving;
	/// <summary>
	/// LongTap, нажатие на объекты уравнивател
	/// </summary>
	private bool _longTapMoving;

	/// <summary>
	/// Блокеровка области Touch-Kit
	/// </summary>
	/// <returns><c>true</c>, если touch оказался в блокируемой зоне для Touch-Kit, <c>false</c> othervise.</returns>
	/// <param name="touchLocation">Touch отслеживаемый TK.</param>
	private bool TouchInLockArea(Vector2 touchLocation)
	{
		__touchLocation.x = touchLocation.x;
		__touchLocation.y = touchLocation.y;
		RaycastHit hit;
		Ray r = workCamera.ScreenPointToRay(__touchLocation);
		
		for (int i = 0; i < _tkIgnoreBoundsCollider.Count; i++)
		{
			if (_tkIgnoreBoundsCollider[i].Raycast(r, out hit, _colliderDistance))
			{
				return true;
			}
		} // for (int i = 0; i < _tkIgnoreBoundsCollider.Count; i++)
		
		return false;
	} // private bool TouchInLockArea (Vector2 touchLocation)

	//vars for TouchInLockArea
	private Vector3 __touchLocation = Vector3.zero;
	private Vector3 _v_cached;
	private Bounds _boundScreen;

	/// <summary>
	/// Удаление всех жестов TouchKit
	/// </summary>
	private void RemoveRecognizers()
	{
		if (_tapRecognizer != null)
		{
			TouchKit.removeGestureRecognizer(_tapRecognizer);
			_tapRecognizer = null;
		} // if (_tapRecognizer != null)

		if (_panRecognizer != null)
		{
			TouchKit.removeGestureRecognizer(_panRecognizer);
			_panRecognizer = null;
		} // if (_panRecognizer != null)
		
		if (_swipeRecognizer != null)
		{
			TouchKit.removeGestureRecognizer(_swipeRecognizer);
			_swipeRecognizer = null;
		} // if (_swipeRecognizer != null)

		if (_longPressRecognizer != null)
		{
			TouchKit.removeGestureRecognizer(_longPressRecognizer);
			_longPressRecognizer = null;
		} //if (_longPressRecognizer != null)

	} // private void RemoveRecognizers()

	/// <summary>
	/// Возвращает границу для TouchKit с учетом aspect
	/// </summary>
	/// <returns>The boundary frame.</returns>
	/// <param name="bounds">Bounds.</param>
	/// <param name="multiplyUnits">Pixels to UnityUnits.</param>
	private TKRect GetBoundaryFrame(Dictionary<CyreDorAspectRatio, Bounds> bounds, Vector2 multiplyUnits)
	{
		CyreDorAspectRatio aspect = _activeAspect;
		if ( ! bounds.ContainsKey(aspect))
		{
			aspect = CyreDorAspectRatio.AspectOthers;
		}

		Bounds b = (bounds.ContainsKey(aspect))
			? bounds[aspect]
				: _boundScreen;
		Vector2 v = workCamera.WorldToScreenPoint(b.center);
		return (b.size == Vector3.zero)
			? new TKRect(0.0f, 0.0f, (float)Screen.width, (float)Screen.height)
				: new TKRect(b.size.x * multiplyUnits.x, b.size.y * multiplyUnits.y,v);
	} // private TKRect GetBoundaryFrame(Dictionary<CyreDorAspectRatio, Bounds> bounds)

	/// <summary>
	/// Добавление всех жестов для Touch-Kit
	/// </summary>
	private void AddRecognizers()
	{
		RemoveRecognizers();

		const float fingers = 1.1f;
		float swipeStartTime = Time.time;
		float velocity = TouchKit.instance.pixelsToUnityUnitsMultiplier.x; // для перевода Cm в Pixels
		float pixelIsPerCm = TouchKit.instance.ScreenPixelsPerCm;	// Pixels в Cm
		float swipeVelocity = 0.0f;
		
		Vector2 pixelsToUnityUnitsInGUICamera = new Vector2(
			Screen.width / (2f * workCamera.orthographicSize * workCamera.aspect), 
			Screen.height / (2f * workCamera.orthographicSize));

		HScrollProxyWidget.BoundFrameData __bound = settings.boundFrameData;
		float threshold = settings.thresholdShortPush / pixelIsPerCm;
	
		// TapRecognizer
		_tapRecognizer = new TKTapRecognizer (1f, fingers);
		_tapRecognizer.boundaryFrame =  GetBoundaryFrame(__bound.toTapFrame, pixelsToUnityUnitsInGUICamera);
		_tapRecognizer.gestureRecognizedEvent += (r) => 
		{
			swipeVelocity = 0.0f;
			Vector2 tapLocation = r.touchLocation();
			OnTap(new Vector3(tapLocation.x, tapLocation.y, 0));
		};

		// Swipe
		_swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal, 1f, 1.5f);
		_swipeRecognizer.boundaryFrame =  GetBoundaryFrame(__bound.toPanFrame, pixelsToUnityUnitsInGUICamera);
		_swipeRecognizer.gestureRecognizedEvent += (r) => 
		{
			swipeVelocity = 0.0f;
			if (lockScroll) return;
			if (r.state == TKGestureRecognizerState.Recognized)
			{
				swipeVelocity = velocity * r.swipeVelocity * pixelIsPerCm;
				swipeStartTime = Time.time;
				if (r.completedSwipeDirection == TKSwipeDirection.Left) {swipeVelocity = -swipeVelocity;}
			} //if (r.state == TKGestureRecognizerState.Recognized)
		};

		// PanRecognizer
		_panRecognizer = new TKPanRecognizer(0.5f);
		_panRecognizer.boundaryFrame =  GetBoundaryFrame(__bound.toPanFrame, pixelsToUnityUnitsInGUICamera);
		_panRecognizer.gestureRecognizedEvent += (r) => 
		{
			if (lockScroll || TouchInLockArea(r.touchLocation())) return;

			// отпущено 1-ое касание при "плавном перемещении"
			_smoothMoving = false;

			_v_cached = transform.localPosition;
			// velocity - units in cm
			_v_cached.x += velocity * r.deltaTranslation.x;
			transform.localPosition = _v_cached;
		};
		_panRecognizer.gestureCompleteEvent += (r)=> 
		{
			if (_itemMoving || _smoothMoving || lockScroll || !gameObject.activeSelf)
			{
				swipeVelocity = 0.0f;
				return;
			} // if (_itemMoving || _smoothMoving)
			int i = 0;
			_v_cached = transform.localPosition;
			if ((Time.time - swipeStartTime) <= settings.timeSwipeReaction)
				i = Mathf.RoundToInt(settings.scaleSwipeVelocity * swipeVelocity / _itemWFull); 

			swipeVelocity = 0.0f;
			if (i == 0 && Mathf.Abs(r.deltaTranslationCm) > threshold)
			{
				i = (r.deltaTranslation.x >= 0) ? 1 : -1;
			}
			float time = Mathf.Clamp(settings.moving.minTime + settings.moving.stepTime * i, settings.moving.minTime, settings.moving.maxTime);
			_v_cached.x = (CurrentItemByPos(_v_cached.x) + i) * _itemWFull;
			_smoothMoving = true;

			StartCoroutine(AsyncMoveBetweenPoints(transform.localPosition, _v_cached, time));
		};


		//LongPressRecognizer
		if (settings.durationLongTap > 0.35f)
		{
			_longPressRecognizer = new TKLongPressRecognizer(settings.durationLongTap, fingers, -1);
			_longPressRecognizer.boundaryFrame =  GetBoundaryFrame(__bound.toTapFrame, pixelsToUnityUnitsInGUICamera);
			_longPressRecognizer.gestureRecognizedEvent += (r) =>
			{
				if (_longTapMoving) return;
				_longTapMoving = true;
				Vector2 tapLocation = r.touchLocation();
				OnLongTap(new Vector3(tapLocation.x, tapLocation.y, 0));
			};
			_longPressRecognizer.gestureCompleteEvent += (r) =>
			{
				_longTapMoving = false;
			};
		} //if (settings.durationLongTap > 0.35f)
		else
		{
			_longPressRecognizer = null; 
		}
			
		TouchKit.addGestureRecognizer(_panRecognizer);
		TouchKit.addGestureRecognizer(_swipeRecognizer);
		TouchKit.addGestureRecognizer(_tapRecognizer);
		if (_longPressRecognizer != null)
		{
			TouchKit.addGestureRecognizer(_longPressRecognizer);
		} //if (_longPressRecognizer != null)
	} //private void AddRecognizers()

	/// <summary>
	/// Получить номер текущего элемента в ленте.
	/// </summary>
	/// <returns>The item by position.</returns>
	/// <param name="x">Position x for Item.</param>
	public int CurrentItemByPos(float x)
	{
		return (int)Mathf.Round(Mathf.Abs(x) / _itemWFull) * (int)Mathf.Sign(x);
	}

	/// <summary>
	/// Нужно ли блокировать элемент для TouchKit.
	/// </summary>
	/// <value><c>true</c> if lock scroll; otherwise, <c>false</c>.</value>
	private bool lockScroll
	{
		get
		{
			return (_tapLock || _appState.isShowUIView || _appState.isShowDummyView || (settings.detectLockWidgets && _appState.lockWidgets) 
				|| (ButtonWidgetStd.countTouchInProcess > 0 
					|| ButtonWidgetStd.countTouchInProcess > 0)
				|| !gameObject.activeSelf);
		}
	}

	/// <summary>
	/// Определить направление перемещения ленты, по коллайдерам.
	/// </summary>
	/// <returns>The dir move.</returns>
	/// <param name="mousePos">Mouse position.</param>
	private int DetectDirMove(Vector3 mousePos)
	{
		RaycastHit hit = new RaycastHit();
		for (int i = 0; i < _tapLeftCollider.Count; i++)
		{
			if (_tapLeftCollider[i].Raycast(
				workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance))
					return -1;
		}
		
		for (int i = 0; i < _tapRightCollider.Count; i++)
		{
			if (_tapRightCollider[i].Raycast(
				workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance))
					return 1;
		}
		return 0;
	}

	/// <summary>
	/// Перемещает ленту, на нужное число элементов за нужное время 
	/// </summary>
	/// <returns>The items.</returns>
	/// <param name="countItem">Количество значков на которые крутим ленту.</param>
	/// <param name="timeInSecond">Время за которое будет проходить анимация</param>
	/// <param name="moveType">Type: 0 item, 1 - free move</param>
	public void MoveItems(int countItem, float timeInSecond = 0.5f, int moveType = 0)
	{	
		if (_smoothMoving || _moveItems || countItem == 0 || !gameObject.activeSelf) return;
		
		_tapLock = true;
		_itemMoving = true;
		
		Vector3 v = transform.localPosition;
		v.x = (moveType == 0) ? (_itemWFull * (CurrentItemByPos(v.x) + countItem)) : (v.x + _itemWFull * countItem);
		_moveItems = true;
		_smoothMoving = true;

		// Отправляем данные о перемещении ленты
		if (Messenger.eventTable.ContainsKey("mg_uiSPTapNavItem"))
		{
			Messenger.Broadcast<int, int>("mg_uiSPTapNavItem", CurrentItemByPos(transform.localPosition.x), countItem);
		} //if (Messenger.eventTable.ContainsKey("mg_uiSPTapNavItem"))
		
		StartCoroutine(AsyncMoveItem(transform.localPosition, v, timeInSecond));
	}

	/// <summary>
	/// Обработчик LongTap для TouchKit
	/// </summary>
	/// <param name="mousePos">Mouse position.</param>
	private void OnLongTap(Vector3 mousePos)
	{
		if (_itemMoving || _smoothMoving || !gameObject.activeSelf) return;
		if (lockScroll) return;

		int mv = DetectDirMove(mousePos);
		if (mv == 0) return;
		else
		{
			StartCoroutine(AsyncMoveLongTapItems(mv, settings.moving.minTime));
		}
	} //private void OnLongTap(Vector3 mousePos)

	/// <summary>
	/// Обработчик тапа для TouchKit
	/// </summary>
	/// <param name="mousePos">Mouse position.</param>
	private void OnTap(Vector3 mousePos)
	{
		if (_itemMoving || _smoothMoving || lockScroll || !gameObject.activeSelf) return;

		RaycastHit hit = new RaycastHit();
		if (settings.tapObjects.tapCenter != null)
		for (int i = 0; i < _tapCenterCollider.Count; i++)
		{
			if (_tapCenterCollider[i].Raycast(
				workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance))
			{
				if (Messenger.eventTable.ContainsKey("mg_uiSPTapActiveItem"))
				{
					Messenger.Broadcast<int, int>("mg_uiSPTapActiveItem", 
						CurrentItemByPos(transform.localPosition.x), i);
				}
				return;
			} //if (_tapCenterCollider...
		} //for (int i = 0; i < _tapCenterCollider.Count; i++)

		// если нет тапов в "активном" периоде, проверяем "пролистывание"
		int mv = DetectDirMove(mousePos);
		if (mv != 0)
		{
			MoveItems(mv, settings.moving.minTime, 0); // 0 - type Item
			return;
		} //if (mv != 0)
	} //private void OnTap(Vector3 mousePos)

	//****** плавное перемещение и движение объекта скроллера *******

	// **** закон Power
	private float _Pow(float t)
	{
		return Mathf.Pow(t, settings.moving.power);
	}
	private Vector3 MovingPow(Vector3 start, Vector3 move, float time)
	{
		return move * _Pow(time) + start;
	}
	// ***

	// **** закон PowerInOut
	private Vector3 MovingPowInOut(Vector3 start, Vector3 move, float time)
	{
		float t = (time < 0.5f) 
			? (0.5f * _Pow(2.0f * time)) 
				: (1.0f - 0.5f * _Pow(2.0f * (1.0f - time)));
		return move * t + start;
	}
	// ***

	// **** закон Sin
	private float _Sin(float t)
	{
		return settings.moving.amplitude * Mathf.Sin(t * Mathf.PI);
	}
	private Vector3 MovingSin(Vector3 start, Vector3 move, float time) 
	{
		return move * _Sin(time) + start;
	}
	// ***

	// **** законы Back
	private float _Back(float t)
	{
		float back = settings.moving.backCoef;
		return t * t * ((back + 1.0f) * t - back);
	}
	private Vector3 MovingBackIn(Vector3 start, Vector3 move, float time) 
	{
		return move * _Back(time) + start;
	}

	private Vector3 MovingBackOut(Vector3 start, Vector3 move, float time) 
	{
		float t = 1.0f - _Back(1.0f - time);
		return move * t + start;
	}

	private Vector3 MovingBackInOut(Vector3 start, Vector3 move, float time) 
	{
		float t = (time < 0.5f) 
			? (0.5f * _Back(2.0f * time)) 
				: (1.0f - 0.5f * _Back(2.0f * (1.0f - time)));
		return move * t + start;
	}
	// ***

	// **** законы Circ
	private float _Circ(float t)
	{
		return 1.0f - Mathf.Sin(Mathf.Acos(t));
	}
	private Vector3 MovingCircIn(Vector3 start, Vector3 move, float time) 
	{
		return move * _Circ(time) + start;
	}

	private Vector3 MovingCircOut(Vector3 start, Vector3 move, float time) 
	{
		float t = 1.0f - _Circ(1.0f - time);
		return move * t + start;
	}

	private Vector3 MovingCircInOut(Vector3 start, Vector3 move, float time) 
	{
		float t = (time < 0.5f) 
			? (0.5f * _Circ(2.0f * time)) 
				: (1.0f - 0.5f * _Circ(2.0f * (1.0f - time)));
		return move * t + start;
	}
	// ***

	// **** законы Sine
	private float _Sine(float t)
	{
		return 1.0f - Mathf.Sin((1.0f - t) * PI05);
	}
	private Vector3 MovingSineIn(Vector3 start, Vector3 move, float time) 
	{
		return move * _Sine(time) + start;
	}

	private Vector3 MovingSineOut(Vector3 start, Vector3 move, float time) 
	{
		float t = 1.0f - _Sine(1.0f - time);
		return move * t + start;
	}

	private Vector3 MovingSineInOut(Vector3 start, Vector3 move, float time) 
	{
		float t = (time < 0.5f) 
			? (0.5f * _Sine(2.0f * time)) 
				: (1.0f - 0.5f * _Sine(2.0f * (1.0f - time)));
		return move * t + start;
	}
	// ***

	private Vector3 MovingForLongTap(Vector3 start, Vector3 move, float time)
	{
		return move * time + start;
	} //private Vector3 MovingForLongTap(Vector3 start, Vector3 move, float time)

	private Vector3 MovingForLongTapEnd(Vector3 start, Vector3 move, float time)
	{
		return move * (1.0f - Mathf.Pow(1.0f - time, 2.0f)) + start;
	} //private Vector3 MovingForLongTapEnd(Vector3 start, Vector3 move, float time)

	/// <summary>
	/// Обновляет данные после перемещения.
	/// </summary>
	/// <param name="newPosition">New position.</param>
	private void UpdateScrollBox(Vector3 newPosition)
	{
		transform.localPosition = newPosition;
	}

	/// <summary>
	/// Ассинхронное перемещение объекта скроллера.
	/// </summary>
	/// <returns>The move.</returns>
	/// <param name="start">Start position.</param>
	/// <param name="end">End position.</param>
	/// <param name="time">Movie up time.</param>
	/// <param name="checkSmooth">If set to <c>true</c> check smooth.</param>
	/// <param name="Fmoving">Fmoving.</param>
	private IEnumerator _AsyncMove(
		Vector3 start, 
		Vector3 end, 
		float time, 
		bool checkSmooth = true, 
		Func<Vector3, Vector3, float, Vector3> Fmoving = null)
	{
		UpdateScrollBox(start);
		if (Fmoving == null) Fmoving = _Fmoving;
		float t = 0.0f;
		Vector3 move = end - start;
		float f = 1.0f / time;
		bool left = (end.x - start.x < 0);
		Vector3 v;
		if (left)
		{
			while (t < 1.0f)
			{
				if (checkSmooth && ! _smoothMoving) yield break;
				t += Time.smoothDeltaTime * f;

				v = Fmoving(start, move, Mathf.Min(t, 1.0f));
				if (v.x < end.x)
				{
					Vector3 deltaJump = 0.5f * (end - transform.localPosition);
					for (int j = 0; j < 2; j++)
					{
						UpdateScrollBox(transform.localPosition + deltaJump);
						yield return null;

						if (checkSmooth && ! _smoothMoving) yield break;
					} //for (int j = 0; j < 2; j++)
					break;
				} //if (v.x < end.x)
				UpdateScrollBox(v);
				yield return null;
			} // while (t < 1.0f)
		} // if (end.x - start.x < 0)
		else
		{
			while (t < 1.0f)
			{
				if (checkSmooth && ! _smoothMoving) yield break;
				t += Time.smoothDeltaTime * f;
				
				v = Fmoving(start, move, Mathf.Min(t, 1.0f));
				if (v.x > end.x)
				{
					Vector3 deltaJump = 0.5f * (end - transform.localPosition);
					for (int j = 0; j < 2; j++)
					{
						UpdateScrollBox(transform.localPosition + deltaJump);
						yield return null;
						
						if (checkSmooth && ! _smoothMoving) yield break;
					} //for (int j = 0; j < 2; j++)
					break;
				} //if (v.x > end.x)
				UpdateScrollBox(v);
				yield return null;
			} // while (t < 1.0f)
		} // if (end.x - start.x < 0) else
		UpdateScrollBox(end);
	}

	/// <summary>
	/// Ассинхронное "плавное" перемещение объекта скроллера.
	/// </summary>
	/// <returns>The move.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="time">Time.</param>
	private IEnumerator AsyncMoveBetweenPoints(Vector3 start, Vector3 end, float time)
	{
		if ( ! _smoothMoving) yield break;
		IEnumerator async = _AsyncMove(start, end, time);
		while (async.MoveNext()) yield return async.Current;
		
		_smoothMoving = false;

		// Отправляем данные по завершению перемещения ленты
		if (settings.sendMoveFinishedEvent && Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
		{
			Messenger.Broadcast("mg_uiSPMoveFinished");
		} //if (Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
	}

	/// <summary>
	/// Асинхронное перемещение объекта скроллера.
	/// </summary>
	/// <returns>The move.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="time">Time.</param>
	private IEnumerator AsyncMoveItem(Vector3 start, Vector3 end, float time)
	{
		if ( ! _smoothMoving)
		{
			_moveItems = false;
			yield break;
		} // if ( ! _smoothMoving)
		_tapLock = true;
		_itemMoving = true;
		IEnumerator async = _AsyncMove(start, end, time, false);
		while (async.MoveNext()) yield return async.Current;

		_tapLock = false;
		_itemMoving = false;
		_moveItems = false;
		_smoothMoving = false;

		if (settings.sendMoveFinishedEvent && Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
		{
			Messenger.Broadcast("mg_uiSPMoveFinished");
		} //if (Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
	} //private IEnumerator AsyncMoveItem(Vector3 start, Vector3 end, float time)


	/// <summary>
	/// Асинхронное перемещение объекта скроллера при LongTap.
	/// </summary>
	/// <returns>The move.</returns>
	/// <param name="countItem">Направление и число элементов.</param>
	/// <param name="timeInSecond">Time.</param>
	private IEnumerator AsyncMoveLongTapItems(int countItem, float timeInSecond)
	{
		if (_smoothMoving || _moveItems || countItem == 0) yield break;

		Vector3 v = transform.localPosition;
		float time = settings.moving.minTime;
		float velocity = TouchKit.instance.pixelsToUnityUnitsMultiplier.x * settings.scaleLongTapVelocity; // для перевода Cm в Pixels
		float speed = velocity * (countItem * _itemWFull / time);
		float f = 1.0f / time;
		float t = 2.0f;

		do
		{
			if (t < 1.0f)
			{
				t += Time.smoothDeltaTime * f;
				v.x += speed * Time.smoothDeltaTime;
				
				UpdateScrollBox(v);
			} //if (t < 1.0f)
			else 
			{
				t = 0.0f;
				if (Messenger.eventTable.ContainsKey("mg_uiSPLongTapNavItem"))
				{
					Messenger.Broadcast<int, int>("mg_uiSPLongTapNavItem", 
						CurrentItemByPos(transform.localPosition.x), countItem);
				} //if (Messenger.eventTable.ContainsKey("mg_uiSPLongTapNavItem"))
			} 
			
			yield return null;
		}
		while (_longTapMoving);

		v = transform.localPosition;
		v.x = (_itemWFull * (CurrentItemByPos(v.x) + countItem));
		_smoothMoving = true;
		_moveItems = true;

		// Отправляем данные о перемещении ленты
		if (Messenger.eventTable.ContainsKey("mg_uiSPLongTapNavItem"))
		{
			Messenger.Broadcast<int, int>("mg_uiSPLongTapNavItem", 
				CurrentItemByPos(transform.localPosition.x), countItem);
		}
		StartCoroutine(AsyncLongTapMoveItem(
			transform.localPosition, v, time + settings.moving.stepTime, true));
	} //private IEnumerator AsyncMoveLongTapItems(int countItem, float timeInSecond)

	/// <summary>
	/// Async move item for long tap.
	/// </summary>
	/// <returns>The long tap move item.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="lastItem">If set to <c>true</c> last item for group moved # LongTap.</param>
	private IEnumerator AsyncLongTapMoveItem(Vector3 start, Vector3 end, float time, bool lastItem = false)
	{
		if ( ! _smoothMoving)
		{
			_moveItems = false;
			yield break;
		}
		Func<Vector3, Vector3, float, Vector3> Fmov = MovingForLongTap;
		if (lastItem) Fmov = MovingForLongTapEnd;
		_tapLock = true;
		_itemMoving = true;
		IEnumerator async = _AsyncMove(start, end, time, false, Fmov); 
		while (async.MoveNext()) yield return async.Current;

		_tapLock = false;
		_itemMoving = false;
		_moveItems = false;
		_smoothMoving = false;
		
		if (settings.sendMoveFinishedEvent && Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
		{
			Messenger.Broadcast("mg_uiSPMoveFinished");
		} //if (Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
	} // private IEnumerator AsyncLongTapMoveItem(Vector3 start, Vector3 end, float time, bool lastItem)

	void Start () 
	{
		_appState = AppState.instance;
		_activeAspect = _appState.aspect;
		if (workCamera == null) workCamera = Camera.main;
		_colliderDistance += workCamera.farClipPlane;
		if (settings.tkIgnoreBounds == null)
		{
			settings.tkIgnoreBounds = new GameObject[]{};
		} //if (settings.tkIgnoreBounds == null)
		
		if (settings.tkIgnoreBounds.Length < 1)
		{
			settings.tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound");
		}
		else if(settings.tkIgnoreBounds.Length == 1 && settings.tkIgnoreBounds[0] == null)
		{
			settings.tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound");
		}

		Collider c;
		if (settings.tkIgnoreBounds != null)
		{
			for (int i = 0; i < settings.tkIgnoreBounds.Length; i++)
			{
				c = settings.tkIgnoreBounds[i].GetComponent<Collider>();
				if (c != null) 
				{
					_tkIgnoreBoundsCollider.Add(c);
				}
			} //for (int i = 0; i < settings.tkIgnoreBounds.Length; i++)
		} // if (settings.tkIgnoreBounds != null)

		
		// Tap objects
		if (settings.tapObjects.tapLeft != null)
		{
			for (int i = 0; i < settings.tapObjects.tapLeft.Length; i++)
			{
				c = settings.tapObjects.tapLeft[i].GetComponent<Collider>();
				if (c != null) 
				{
					_tapLeftCollider.Add(c);
				}
			} //for (int i = 0; i < settings.tapObjects.tapLeft.Length; i++)
		} //if (settings.tapObjects.tapLeft != null)
		
		if (settings.tapObjects.tapCenter != null)
		{
			for (int i = 0; i < settings.tapObjects.tapCenter.Length; i++)
			{
				c = settings.tapObjects.tapCenter[i].GetComponent<Collider>();
				if (c != null) 
				{
					_tapCenterCollider.Add(c);
				}
			} //for (int i = 0; i < settings.tapObjects.tapCenter.Length; i++)
		} //if (settings.tapObjects.tapCenter != null)
		
		if (settings.tapObjects.tapRight != null)
		{
			for (int i = 0; i < settings.tapObjects.tapRight.Length; i++)
			{
				c = settings.tapObjects.tapRight[i].GetComponent<Collider>();
				if (c != null) 
				{
					_tapRightCollider.Add(c);
				}
			} //for (int i = 0; i < settings.tapObjects.tapRight.Length; i++)
		} //if (settings.tapObjects.tapRight != null)
		
		// Расчитываем distance
		_activeAspect = _appState.aspect;
		CyreDorAspectRatio aspect = _activeAspect;
		if ( ! settings.ItemDistanceByAspect.ContainsKey(aspect))
		{
			aspect = CyreDorAspectRatio.AspectOthers;
		}
		_itemDistance = settings.ItemDistanceByAspect[aspect];
		
		_itemWFull = settings.itemWidth + _itemDistance;
		
		
		// начальная позиция
		transform.localPosition = _zeroPosition;
		switch (settings.moving.type)
		{
			case TypeMoving.Power :
				_Fmoving = MovingPow;
				break;

			case TypeMoving.PowerInOut :
				_Fmoving = MovingPowInOut;
				break;

			case TypeMoving.Sin :
				_Fmoving = MovingSin;
				break;

			case TypeMoving.CircIn :
				_Fmoving = MovingCircIn;
				break;

			case TypeMoving.CircOut :
				_Fmoving = MovingCircOut;
				break;

			case TypeMoving.CircInOut :
				_Fmoving = MovingCircInOut;
				break;

			case TypeMoving.SineIn :
				_Fmoving = MovingSineIn;
				break;

			case TypeMoving.SineOut :
				_Fmoving = MovingSineOut;
				break;

			case TypeMoving.SineInOut :
				_Fmoving = MovingSineInOut;
				break;

			case TypeMoving.BackIn :
				_Fmoving = MovingBackIn;
				break;

			case TypeMoving.BackOut :
				_Fmoving = MovingBackOut;
				break;

			case TypeMoving.BackInOut :
				_Fmoving = MovingBackInOut;
				break;

			default:
				_Fmoving = MovingPowInOut;
				break;
		}

		//*** bounds для TouchKit
		_boundScreen = new Bounds(Vector3.zero, Vector3.zero);
		//***

		AddRecognizers();
	} // void Start

	void OnDestroy()
	{
		RemoveRecognizers();
	}
} //public class HScrollProxyWidget : MonoBehaviour
