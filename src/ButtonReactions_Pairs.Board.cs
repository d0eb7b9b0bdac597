/*
 * The board half of the Pairs game: changing the board size and dealing a new board in.
 */
using UnityEngine;
using System.Collections;
using EngineObjects;

public partial class ButtonReactions_Pairs
{
	/// <summary>
	/// Takes the cards of the shown board back to CUBES (put away, as DuplicateCubes leaves them),
	/// moves the size marker, and deals a board of NumOfCards cards.
	/// </summary>
	private IEnumerator ChangeCardsSet(int NumOfCards)
	{
		changeSetAllowed = false;
		cardClickAllowed = false;
		foreach (Transform slot in CardsSet.transform) {
			if (slot.childCount > 0) {
				Transform card = slot.GetChild(0);
				card.parent = CUBES.transform;
				card.localPosition = Vector3.zero;
				card.gameObject.SetActive(false);
			}
		}
		CardsSet.SetActive(false);
		RotatedObjects.Clear();
		Rotating_Cards.Clear();

		CurrentCardsSet = NumOfCards;
		SetParams(CurrentCardsSet);
		Vector3 pos = Slider.transform.position;
		pos.x = SliderPos;
		float moveTime = 0.3f;
		MovingObj.CreateMovingObject(Slider, pos, false, true, moveTime);
		yield return new WaitForSeconds(moveTime);

		CreateCardsSet(CurrentCardsSet);
	}

	/// <summary>
	/// Fades the backs of the new board's cards in one after another, then lets the cards be
	/// tapped and unlocks the button groups.
	/// </summary>
	private IEnumerator CardsAppear(GameObject Set)
	{
		cardClickAllowed = false;
		foreach (Transform slot in Set.transform) {
			if (slot.childCount > 0) {
				GameObject cubes = EngineUtils.GetChild(slot.GetChild(0), "cubes");
				AlphaObj.CreateAlphaObj(cubes, 1, true, appearingInterval, true, false);
			}
			yield return new WaitForSeconds(appearingInterval);
		}
		ResetFlags();
		changeSetAllowed = true;
		ButtonsGroup.UnlockAllGroups();
	}
}
