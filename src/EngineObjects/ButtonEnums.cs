/*
 * Button kinds named in the scene layout files (ButtonsSettings/*): the hit area (both names hit
 * by the button's rectangle), the group a
 * button belongs to (groups are locked and unlocked together) and how it reacts.
 */
namespace EngineObjects
{
	public enum ButtonAreaType { Button, RectBtn = Button }
	public enum ButtonGroupType { Interface, Common, PlayButton, Draggable, Lock, Special, InfoButton_3, SliderBase, SliderPointer }
	public enum ButtonType { TouchButton, PushButton, TactButton, RadioButton }
}
