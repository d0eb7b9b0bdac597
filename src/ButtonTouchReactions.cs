/*
 * Touch-only reactions of menu buttons (select and toggle highlights); CleanTVComponents removes
 * them on TV, where a remote drives the menus.
 */
using UnityEngine;

public class ButtonSelectReaction : MonoBehaviour { }
public class ButtonToggleReaction : MonoBehaviour { }
