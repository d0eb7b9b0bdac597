/*
 * A menu for remotes and game pads: the InputMTButtons below it are its items. While enabled it is
 * registered with InputMT, which moves the selection between the items with the arrow keys (loops,
 * angle limit, first item) and presses the selected one with ButtonName (Submit by default).
 */
using System;
using UnityEngine;

public class InputMTMenu : MonoBehaviour
{
	public int Priority;
	public string ButtonName = "Submit";
	public GameObject FistItem;
	public bool FirstImplicit = true;
	public bool LoopX, LoopY;
	public float AngleLimit = 60f;
	public float RepeatDelay = 0.5f;
	public float RepeatTime = 0.2f;
	public bool EmulateMouse;
	public GameObject Selected;

	void OnEnable() { InputMT.AddMenu(this); }
	void OnDisable() { InputMT.RemoveMenu(this); }

	/// <summary>Called by InputMT when this menu becomes the active one: selects the first item when so set.</summary>
	public void OnActivation()
	{
		if (!Selected && FistItem && FirstImplicit) Selected = FistItem;
	}

	/// <summary>Runs the action on each active item that belongs to this menu.</summary>
	public void Process(Action<InputMTButton> action)
	{
		foreach (var btn in GetComponentsInChildren<InputMTButton>())
			if (btn.Menu == this) action(btn);
	}
}
