/*
 * The parental gate as a small view in front of the main camera: a dimmed screen, the question
 * "A + B = ?" and three answers (gate_answer_<n>) and a cancel button (gate_cancel). The
 * ParentalGateView flag of AppState.uiViewMode is held while it is open and cleared either way.
 */
using System;
using UnityEngine;

public class ParentalGateService : IParentalGateService
{
	/// <summary>
	/// A second call while a gate is open (ParentalGateView.current set) returns at once, so its
	/// callbacks are dropped and never run.
	/// </summary>
	public void CreateUIView(Action<MonoBehaviour> onOk, Action<MonoBehaviour> onCancel = null)
	{
		if (ParentalGateView.current != null) return;
		var go = new GameObject("ParentalGate");
		var view = go.AddComponent<ParentalGateView>();
		view.Open(onOk, onCancel);
	}
}

/// <summary>
/// Open builds the whole view as children of this object, and current points at the open gate until
/// Answer or destruction clears it; right is the sum the player must pick.
/// </summary>
public class ParentalGateView : MonoBehaviour
{
	public static ParentalGateView current;
	public int right;
	Action<MonoBehaviour> _onOk, _onCancel;

	public void Open(Action<MonoBehaviour> onOk, Action<MonoBehaviour> onCancel)
	{
		current = this;
		_onOk = onOk;
		_onCancel = onCancel;
		AppState.instance.uiViewMode |= CyreDorUIViewMode.ParentalGateView;

		var cam = Camera.main;
		// Every part's size and offset is a multiple of h, so the gate scales with the camera's
		// orthographic size; without a main camera it falls back to 5 and stays at the origin.
		float h = cam != null ? cam.orthographicSize : 5f;
		if (cam != null)
		{
			// Half a unit past the near clip plane, facing the camera's way, so the gate sits just
			// in front of the camera.
			transform.position = cam.transform.position + cam.transform.forward * (cam.nearClipPlane + 0.5f);
			transform.rotation = cam.transform.rotation;
		}
		// Random.Range with ints excludes the upper bound, so a and b are 2..9 and right is 4..18.
		int a = UnityEngine.Random.Range(2, 10), b = UnityEngine.Random.Range(2, 10);
		right = a + b;
		int[] answers = { right - 1, right, right + 2 };
		// The answers rotate by shift: shift 1 shows right, right+2, right-1 from left to right.
		int shift = UnityEngine.Random.Range(0, 3);

		// The backdrop sits 0.02 along the camera's forward axis, behind the question and buttons
		// at 0.01.
		Part("gate_fon", Vector3.zero, new Vector3(h * 4f, h * 2f, 1f), 0.02f, "");
		Part("gate_question", new Vector3(0f, h * 0.4f, 0f), new Vector3(h, h * 0.3f, 1f), 0.01f, a + " + " + b + " = ?");
		for (int i = 0; i < 3; i++)
		{
			int value = answers[(i + shift) % 3];
			Part("gate_answer_" + value, new Vector3((i - 1) * h * 0.6f, -h * 0.1f, 0f), new Vector3(h * 0.4f, h * 0.3f, 1f), 0.01f, value.ToString())
				.AddComponent<ParentalGateButton>().value = value;
		}
		// -1 marks cancel, and it can never equal right, which is at least 4.
		Part("gate_cancel", new Vector3(0f, -h * 0.6f, 0f), new Vector3(h * 0.6f, h * 0.2f, 1f), 0.01f, "X").AddComponent<ParentalGateButton>().value = -1;
		Debug.Log("parental gate: " + a + " + " + b + " = ?");
	}

	GameObject Part(string name, Vector3 pos, Vector3 size, float depth, string text)
	{
		var go = new GameObject(name);
		go.transform.SetParent(transform, false);
		go.transform.localPosition = pos + new Vector3(0f, 0f, depth);
		go.transform.localScale = size;
		go.AddComponent<MeshFilter>().sharedMesh = EngineObjects.EngineUtils.CreateRectMesh(1f, 1f);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { mainTexture = Texture2D.whiteTexture };
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.01f);
		if (text != "") go.AddComponent<TextMesh>().text = text;
		return go;
	}

	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// Clears input for the rest of the frame, so other scripts don't also act on this
			// Escape release.
			Input.ResetInputAxes();
			Answer(-1);
		}
	}

	/// <summary>The right answer runs onOk; anything else (or -1, cancel) runs onCancel.</summary>
	public void Answer(int value)
	{
		// The first answer wins: current is cleared before the callbacks run, and later calls do
		// nothing.
		if (current != this) return;
		current = null;
		Destroy(gameObject);
		AppState.instance.uiViewMode &= ~CyreDorUIViewMode.ParentalGateView;
		bool ok = value == right;
		Debug.Log("parental gate: " + (ok ? "passed" : value < 0 ? "cancelled" : "wrong answer"));
		if (ok) { if (_onOk != null) _onOk(this); }
		else if (_onCancel != null) _onCancel(this);
	}

	/// <summary>
	/// Lets CreateUIView open a new gate even when this one was destroyed without an answer.
	/// </summary>
	void OnDestroy() { if (current == this) current = null; }
}

public class ParentalGateButton : MonoBehaviour
{
	public int value;
	void OnMouseUpAsButtonMT() { GetComponentInParent<ParentalGateView>().Answer(value); }
}
