/*
 * Stand-in for the TouchKit asset: a behaviour created on first use that reads the stand-in's
 * touches each frame and feeds them to the registered recognizers (tap, swipe, pan, long press,
 * any touch), which recognise their gestures from positions and times as TouchKit does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum TKGestureRecognizerState { Possible, Began, RecognizedAndStillRecognizing, Recognized, Failed, Ended = Recognized, FailedOrEnded = Failed }
[Flags] public enum TKSwipeDirection { Left = 1, Right = 2, Up = 4, Down = 8, Horizontal = Left | Right, Vertical = Up | Down, All = Horizontal | Vertical }

public struct TKRect
{
	public float x, y, width, height;
	public TKRect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	public TKRect(float width, float height, Vector2 center) : this(center.x - width / 2, center.y - height / 2, width, height) { }
	public bool contains(Vector2 p) { return p.x >= x && p.x <= x + width && p.y >= y && p.y <= y + height; }
}

public class TKTouch
{
	public int fingerId;
	public Vector2 position, startPosition, previousPosition;
	public float startTime;
	public TouchPhase phase;
	public Vector2 deltaPosition { get { return position - previousPosition; } }
}

public abstract class TKAbstractGestureRecognizer
{
	public TKRect? boundaryFrame;
	public bool enabled = true;
	public TKGestureRecognizerState state = TKGestureRecognizerState.Possible;
	protected Vector2 location;
	public Vector2 touchLocation() { return location; }
	protected static float Cm(float pixels) { return pixels / TouchKit.instance.ScreenPixelsPerCm; }
	protected bool Inside(Vector2 p) { return !boundaryFrame.HasValue || boundaryFrame.Value.contains(p); }
	internal abstract void Began(TKTouch t);
	internal abstract void Moved(TKTouch t);
	internal abstract void Ended(TKTouch t);
	internal virtual void Tick(TKTouch t) { }
}

public class TKTapRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKTapRecognizer> gestureRecognizedEvent;
	readonly float maxDuration, maxMoveCm;
	public TKTapRecognizer() : this(0.5f, 1f) { }
	public TKTapRecognizer(float maxDurationForTapConsideration, float maxDeltaMovementForTapConsideration)
	{
		maxDuration = maxDurationForTapConsideration; maxMoveCm = maxDeltaMovementForTapConsideration;
	}
	internal override void Began(TKTouch t) { state = Inside(t.position) ? TKGestureRecognizerState.Began : TKGestureRecognizerState.Failed; }
	internal override void Moved(TKTouch t) { if (Cm((t.position - t.startPosition).magnitude) > maxMoveCm) state = TKGestureRecognizerState.Failed; }
	internal override void Ended(TKTouch t)
	{
		if (state == TKGestureRecognizerState.Began && Time.time - t.startTime <= maxDuration && Cm((t.position - t.startPosition).magnitude) <= maxMoveCm)
		{
			location = t.position;
			state = TKGestureRecognizerState.Recognized;
			gestureRecognizedEvent?.Invoke(this);
		}
		state = TKGestureRecognizerState.Possible;
	}
}

public class TKSwipeRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKSwipeRecognizer> gestureRecognizedEvent;
	readonly TKSwipeDirection directions;
	readonly float minDistanceCm, timeToSwipe;
	public float swipeVelocity { get; private set; }
	public TKSwipeDirection completedSwipeDirection { get; private set; }
	public TKSwipeRecognizer(TKSwipeDirection direction, float minimumDistanceCm, float timeToSwipe)
	{
		directions = direction; minDistanceCm = minimumDistanceCm; this.timeToSwipe = timeToSwipe;
	}
	internal override void Began(TKTouch t) { state = Inside(t.position) ? TKGestureRecognizerState.Began : TKGestureRecognizerState.Failed; }
	internal override void Moved(TKTouch t) { }
	internal override void Ended(TKTouch t)
	{
		if (state == TKGestureRecognizerState.Began)
		{
			var d = t.position - t.startPosition;
			float dt = Mathf.Max(Time.time - t.startTime, 1e-3f);
			var dir = Mathf.Abs(d.x) >= Mathf.Abs(d.y) ? (d.x < 0 ? TKSwipeDirection.Left : TKSwipeDirection.Right) : (d.y < 0 ? TKSwipeDirection.Down : TKSwipeDirection.Up);
			float distCm = Cm(d.magnitude);
			if (dt <= timeToSwipe && distCm >= minDistanceCm && (directions & dir) != 0)
			{
				completedSwipeDirection = dir;
				swipeVelocity = distCm / dt;
				location = t.position;
				state = TKGestureRecognizerState.Recognized;
				gestureRecognizedEvent?.Invoke(this);
			}
		}
		state = TKGestureRecognizerState.Possible;
	}
}

public class TKPanRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKPanRecognizer> gestureRecognizedEvent;
	public event Action<TKPanRecognizer> gestureCompleteEvent;
	readonly float minPanCm;
	public Vector2 deltaTranslation { get; private set; }
	public float deltaTranslationCm { get; private set; }
	Vector2 start;
	public TKPanRecognizer(float minPanDistanceCm = 0.5f) { minPanCm = minPanDistanceCm; }
	internal override void Began(TKTouch t) { state = Inside(t.position) ? TKGestureRecognizerState.Began : TKGestureRecognizerState.Failed; start = t.position; }
	internal override void Moved(TKTouch t)
	{
		if (state == TKGestureRecognizerState.Began && Cm((t.position - start).magnitude) >= minPanCm) state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
		if (state != TKGestureRecognizerState.RecognizedAndStillRecognizing) return;
		deltaTranslation = t.deltaPosition;
		location = t.position;
		gestureRecognizedEvent?.Invoke(this);
	}
	internal override void Ended(TKTouch t)
	{
		if (state == TKGestureRecognizerState.RecognizedAndStillRecognizing)
		{
			deltaTranslation = t.position - start;
			deltaTranslationCm = Cm(deltaTranslation.magnitude) * Mathf.Sign(deltaTranslation.x);
			location = t.position;
			state = TKGestureRecognizerState.Recognized;
			gestureCompleteEvent?.Invoke(this);
		}
		state = TKGestureRecognizerState.Possible;
	}
}

public class TKLongPressRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKLongPressRecognizer> gestureRecognizedEvent;
	public event Action<TKLongPressRecognizer> gestureCompleteEvent;
	readonly float minDuration, allowableMoveCm;
	public TKLongPressRecognizer(float minimumPressDuration, float allowableMovementCm, int requiredTouchesCount)
	{
		minDuration = minimumPressDuration; allowableMoveCm = allowableMovementCm < 0 ? float.MaxValue : allowableMovementCm;
	}
	internal override void Began(TKTouch t) { state = Inside(t.position) ? TKGestureRecognizerState.Began : TKGestureRecognizerState.Failed; }
	internal override void Moved(TKTouch t)
	{
		if (state == TKGestureRecognizerState.Began && Cm((t.position - t.startPosition).magnitude) > allowableMoveCm) state = TKGestureRecognizerState.Failed;
	}
	internal override void Tick(TKTouch t)
	{
		if (state == TKGestureRecognizerState.Began && Time.time - t.startTime >= minDuration)
		{
			location = t.position;
			state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
			gestureRecognizedEvent?.Invoke(this);
		}
	}
	internal override void Ended(TKTouch t)
	{
		if (state == TKGestureRecognizerState.RecognizedAndStillRecognizing) { state = TKGestureRecognizerState.Recognized; gestureCompleteEvent?.Invoke(this); }
		state = TKGestureRecognizerState.Possible;
	}
}

public class TKAnyTouchRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKAnyTouchRecognizer> onEnteredEvent;
	public event Action<TKAnyTouchRecognizer> onExitedEvent;
	public TKAnyTouchRecognizer(TKRect frame) { boundaryFrame = frame; }
	internal override void Began(TKTouch t)
	{
		if (!Inside(t.position)) return;
		location = t.position;
		state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
		onEnteredEvent?.Invoke(this);
	}
	internal override void Moved(TKTouch t)
	{
		bool inside = Inside(t.position);
		location = t.position;
		if (inside && state != TKGestureRecognizerState.RecognizedAndStillRecognizing) { state = TKGestureRecognizerState.RecognizedAndStillRecognizing; onEnteredEvent?.Invoke(this); }
		else if (!inside && state == TKGestureRecognizerState.RecognizedAndStillRecognizing) { state = TKGestureRecognizerState.Possible; onExitedEvent?.Invoke(this); }
	}
	internal override void Ended(TKTouch t)
	{
		if (state == TKGestureRecognizerState.RecognizedAndStillRecognizing) onExitedEvent?.Invoke(this);
		state = TKGestureRecognizerState.Possible;
	}
}

public class TouchKit : MonoBehaviour
{
	static TouchKit _instance;
	readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();
	readonly Dictionary<int, TKTouch> touches = new Dictionary<int, TKTouch>();
	/// <summary>Screen pixels for one centimetre, from the screen's dpi.</summary>
	public float ScreenPixelsPerCm { get { return (Screen.dpi > 0 ? Screen.dpi : 160) / 2.54f; } }
	public Vector2 pixelsToUnityUnitsMultiplier { get; set; } = Vector2.one;

	public static TouchKit instance
	{
		get
		{
			if (_instance == null)
			{
				var go = new GameObject("TouchKit");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<TouchKit>();
			}
			return _instance;
		}
	}
	public static void addGestureRecognizer(TKAbstractGestureRecognizer r) { if (!instance.recognizers.Contains(r)) instance.recognizers.Add(r); }
	public static void removeGestureRecognizer(TKAbstractGestureRecognizer r) { if (_instance != null) _instance.recognizers.Remove(r); }
	public static void removeAllGestureRecognizers() { if (_instance != null) _instance.recognizers.Clear(); }

	void Update()
	{
		for (int k = 0; k < Input.touchCount; k++)
		{
			var u = Input.GetTouch(k);
			TKTouch t;
			if (u.phase == TouchPhase.Began || !touches.TryGetValue(u.fingerId, out t))
				touches[u.fingerId] = t = new TKTouch { fingerId = u.fingerId, startPosition = u.position, position = u.position, previousPosition = u.position, startTime = Time.time };
			t.previousPosition = t.position;
			t.position = u.position;
			t.phase = u.phase;
			foreach (var r in recognizers.ToArray())
			{
				if (!r.enabled) continue;
				switch (u.phase)
				{
					case TouchPhase.Began: r.Began(t); break;
					case TouchPhase.Moved: r.Moved(t); r.Tick(t); break;
					case TouchPhase.Stationary: r.Tick(t); break;
					default: r.Ended(t); break;
				}
			}
			if (u.phase == TouchPhase.Ended || u.phase == TouchPhase.Canceled) touches.Remove(u.fingerId);
		}
	}
}
