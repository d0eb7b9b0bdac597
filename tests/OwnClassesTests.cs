/*
 * The rules of the project's own classes that the jobs rest on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Beldero.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZalteRex.Services.DynamicLinks;

/// <summary>
/// Tests for Messenger, the static table of named listeners.
/// </summary>
public class MessengerTests
{
	[Fact]
	public void HandlersAreCalledAndAnEmptyNameIsRemovedSoGuardsKeepMeaning()
	{
		// eventTable is static and shared across tests, so each test starts by clearing it.
		Messenger.eventTable.Clear();
		Messenger.Broadcast("t_none", 1);
		// Removing a listener from a name that has none leaves no entry behind.
		Messenger.RemoveListener<int>("t_none", x => { });
		Assert.False(Messenger.eventTable.ContainsKey("t_none"));

		var got = new List<string>();
		Callback<string, bool> h = (s, b) => got.Add(s + b);
		Messenger.AddListener("t_event", h);
		Messenger.Broadcast("t_event", "a", true);
		Assert.Equal(new[] { "aTrue" }, got);
		Messenger.RemoveListener("t_event", h);
		// Removing the last handler deletes the name from the table.
		Assert.False(Messenger.eventTable.ContainsKey("t_event"));
	}

	[Fact]
	public void ANameHoldsOneSignature()
	{
		Messenger.eventTable.Clear();
		Messenger.AddListener<string, bool, string>("t_sig", (a, b, c) => { });
		// Once a name holds a three-argument signature, a four-argument listener for it is
		// refused, and so is a one-argument broadcast.
		Assert.Throws<InvalidOperationException>(() => Messenger.AddListener<bool, string, bool, string>("t_sig", (a, b, c, d) => { }));
		Assert.Throws<InvalidOperationException>(() => Messenger.Broadcast("t_sig", true));
	}
}

public class SingletonTests
{
	public class Counter : GlobalSingletonBehaviour<Counter>
	{
		/// <summary>
		/// Static counts of DoAwake and DoDestroy calls. They are reset after the scene load, so
		/// only the singleton's own calls are counted.
		/// </summary>
		public static int awakes, destroys;
		protected override void DoAwake() { awakes++; }
		protected override void DoDestroy() { destroys++; }
	}

	[Fact]
	public void OneInstanceIsMadeOnFirstUseKeptAcrossScenesAndACopyRemovesItself()
	{
		Engine.Fresh();
		SceneManager.Build.Clear();
		// Two scenes, each built by a factory that makes one object.
		SceneManager.Build.Add(("A", () => new GameObject("a")));
		SceneManager.Build.Add(("B", () => new GameObject("b")));
		SceneManager.LoadScene(0); Host.Frame();
		Counter.awakes = Counter.destroys = 0;

		var first = Counter.instance;
		// First use creates the object and names it with the auto-global prefix followed by the
		// type name.
		Assert.Equal(AppConfig.prefixAutoGlobalSingleton + "Counter", first.name);
		SceneManager.LoadScene(1); Host.Frame();
		Assert.Same(first, Counter.instance);
		Assert.NotNull(GameObject.Find(AppConfig.prefixAutoGlobalSingleton + "Counter"));

		// A second Counter on another object removes that object within a frame. Its DoAwake is
		// not counted, so awakes stays at 1.
		new GameObject("copy").AddComponent<Counter>();
		Host.Frame();
		Assert.Null(GameObject.Find("copy"));
		Assert.Equal(1, Counter.awakes);

		// Release(true) runs DoDestroy once. The next use of instance makes a new object.
		Counter.Release(true);
		Assert.Equal(1, Counter.destroys);
		Assert.NotSame(first, Counter.instance);
	}
}

public class JsonDataTests
{
	[Fact]
	public void SavedAppIdsComeBackWithTheirPrivateFieldsAndBadTextGivesNull()
	{
		// The JSON uses the underscore field names. They are read back through the appId and
		// tagName properties.
		var state = AppsIdState.CreateFromString("{\"dataVersion\":\"7\",\"identifiers\":[{\"_bundleId\":\"com.example.x\",\"_tagName\":\"x\"}]}");
		Assert.Equal("com.example.x", state.identifiers[0].appId);
		// A unique temporary file name, so runs do not collide.
		var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
		Assert.True(state.SaveToFile(file, false));
		var back = AppsIdState.CreateFromFile(file);
		Assert.Equal("7", back.dataVersion);
		Assert.Equal("x", back.identifiers[0].tagName);
		// Malformed text returns null rather than throwing.
		Assert.Null(AppsIdState.CreateFromString("{not json"));
	}
}

public class ParentalGateTests
{
	static ParentalGateView Open(List<string> calls)
	{
		Engine.Fresh();
		// The gate view is created while a camera tagged MainCamera exists.
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		new ParentalGateService().CreateUIView(p => calls.Add("ok"), p => calls.Add("cancel"));
		Assert.True(AppState.instance.isShowParentalGate);
		return ParentalGateView.current;
	}

	[Fact]
	public void TheRightAnswerRunsTheAction()
	{
		var calls = new List<string>();
		var gate = Open(calls);
		// The right answer's button is named gate_answer_ followed by the answer.
		// OnMouseUpAsButtonMT is the message a tap sends.
		GameObject.Find("gate_answer_" + gate.right).SendMessage("OnMouseUpAsButtonMT");
		Assert.Equal(new[] { "ok" }, calls);
		Assert.False(AppState.instance.isShowParentalGate);
	}

	[Fact]
	public void AWrongAnswerOrEscapeCancelsAndClearsTheFlag()
	{
		var calls = new List<string>();
		var gate = Open(calls);
		// right - 1 picks an answer button other than the right one.
		GameObject.Find("gate_answer_" + (gate.right - 1)).SendMessage("OnMouseUpAsButtonMT");
		Assert.Equal(new[] { "cancel" }, calls);
		Assert.False(AppState.instance.isShowParentalGate);

		new ParentalGateService().CreateUIView(p => calls.Add("ok"), p => calls.Add("cancel"));
		Input.PressKey(KeyCode.Escape);
		// Two frames pass so the Escape press is handled before the check.
		Host.Frame(); Host.Frame();
		Assert.Equal(new[] { "cancel", "cancel" }, calls);
		Assert.False(AppState.instance.isShowParentalGate);
	}
}

public class SharedValuesTests
{
	[Fact]
	public void EachSpellingOfALanguageIsOneValueWithOneCode()
	{
		Assert.True(CyreDorUILang.RU == CyreDorUILang.Russian && CyreDorUILang.LANG_UI_RU == CyreDorUILang.Russian);
		Assert.True(CyreDorUILang.En == CyreDorUILang.English && CyreDorUILang.en_US == CyreDorUILang.LANG_UI_EN);
		Assert.True(CyreDorUILang.NULL == CyreDorUILang.None && CyreDorUILang.none == default(CyreDorUILang));
		// Cn and Cns are separate values, not spellings of one language.
		Assert.NotEqual(CyreDorUILang.Cn, CyreDorUILang.Cns);
		Assert.Equal(CyreDorUILang.Russian, "Russian".ConverToEnum<CyreDorUILang>());
		Assert.Equal(CyreDorUILang.English, SystemLanguage.English.ToCyreDorUILang());
		Assert.Equal(CyreDorUILang.None, SystemLanguage.French.ToCyreDorUILang());
		Assert.Equal("en", CyreDorUILang.En.ToISO639_1());
	}

	[Fact]
	public void AMissingKeyFallsBackToTheDefaultKey()
	{
		var d = new Dictionary<CyreDorUILang, string> { { CyreDorUILang.Russian, "ru-view" } };
		// Japanese is missing, so the lookup falls back to RU, which equals Russian.
		Assert.Equal("ru-view", d.SafeGetByDefKey(CyreDorUILang.Japanese, CyreDorUILang.RU));
		// The English fallback is missing too, so the result is null.
		Assert.Null(d.SafeGetByDefKey(CyreDorUILang.Japanese, CyreDorUILang.English));
		Assert.Equal("x", d.SafeGet(CyreDorUILang.Japanese, "x"));
	}

	[Fact]
	public void ACircleBrushIsOpaqueInTheMiddleAndClearInTheCorners()
	{
		var brush = PixmapPainter.CircleBrush(9);
		Assert.Equal(9, brush.w);
		// In the 9x9 brush stored row by row, 4 * 9 + 4 = 40 is row 4, column 4, the centre. Index
		// 0 is the top-left corner.
		Assert.Equal(255, brush.pixels[4 * 9 + 4].a);
		Assert.Equal(0, brush.pixels[0].a);
	}

	[Fact]
	public void TheWobbleStartsAtThePeakAndEndsAtItsDuration()
	{
		var p = new TouchEffectParameters();
		var s = new Vector3(2, 2, 1);
		// At time 0 the wobble is still running and leaves the 2,2,1 scale unchanged.
		Assert.True(p.WobbleReaction(0f, ref s));
		Assert.Equal(new Vector3(2, 2, 1), s);
		// With the default parameters, the wobble is over by 1 second.
		Assert.False(p.WobbleReaction(1f, ref s));
	}

	/// <summary>
	/// An empty component, used only to run coroutines on.
	/// </summary>
	class Waiter : MonoBehaviour { }

	[Fact]
	public void CallbacksWaitFramesForAnIntAndSecondsForAFloat()
	{
		Engine.Fresh();
		var w = new GameObject("w").AddComponent<Waiter>();
		var calls = new List<string>();
		// An int argument counts frames, so this fires on the third frame.
		w.StartCoroutine(MgCoroutineHelper.WaitThenCallback(3, () => calls.Add("frames")));
		// A float argument counts seconds, so this fires after 0.5 s.
		w.StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.5f, () => calls.Add("seconds")));
		Host.Frame(); Host.Frame();
		Assert.Empty(calls);
		Host.Frame();
		Assert.Equal(new[] { "frames" }, calls);
		Host.Run(0.5f);
		Assert.Equal(new[] { "frames", "seconds" }, calls);
	}
}
