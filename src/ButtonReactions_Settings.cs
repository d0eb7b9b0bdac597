/*
 * Closes the settings panel: it subscribes to "ButtonClicked_InfoButton_3" on the first Update,
 * and when "btnClose" is clicked it destroys sliders, unsubscribes and closes the last info
 * object.
 */
using UnityEngine;
using EngineObjects;

public class ButtonReactions_Settings : MonoBehaviour
{
	private bool listenerAdded = false;
	private bool listnerRemoved = false;

	void ReactionsProcessor(ButtonObjParams btnObj)
	{
		if (listnerRemoved)
			return;
		if (btnObj == null)
			return;
		if (btnObj.gObj == null)
			return;
		if (btnObj.gObj.name == "btnClose")
		{
			// Set before cleanup so that repeated clicks are ignored.
			listnerRemoved = true;
			SliderObj.DestroySliders();
			if (Messenger.eventTable.ContainsKey("ButtonClicked_InfoButton_3"))
				Messenger.RemoveListener<ButtonObjParams>("ButtonClicked_InfoButton_3", ReactionsProcessor);
			InfoObj.CloseLastInfoObject();
		}
	}
	
	void Update()
	{
		if (!listenerAdded)
		{
			Messenger.AddListener<ButtonObjParams>("ButtonClicked_InfoButton_3", ReactionsProcessor);
			listenerAdded = true;
		}
	}
}
