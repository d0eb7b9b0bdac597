/*
 * Holds one button's state: its object, area and group types, lock and enable flags, and the
 * bounds used by ButtonObj's hit test.
 */
using UnityEngine;

namespace EngineObjects
{
	public class ButtonObjParams  
	{
		public GameObject gObj;
		public int PrevLayer;
		public bool bLocked, bClicked, bEnabled=true,
					bBadObject, bForceToUseRectangle, bButtonCanMove;
		public string RadioButtonGroupName = string.Empty;
		public ButtonAreaType BtnArea;
		public ButtonGroupType ButtonGroupType;
		public ButtonType	   BtnType = ButtonType.RadioButton;
		
		public int IndexInButtonGroup=-1;
		public ButtonsGroup BtnGroup; 
		public Rect ButtonRect;
		/// <summary>
		/// Offsets used for hit testing only when a button has no renderer, collider or rectangle;
		/// infinity means none are set.
		/// </summary>
		public float MinX=Mathf.Infinity, MinY=Mathf.Infinity, 
					 MaxX=Mathf.Infinity, MaxY=Mathf.Infinity;
		public bool  isBoxColliderInfo;

		public ButtonObjParams(GameObject _gObj, ButtonAreaType _BtnArea, ButtonGroupType _ButtonGroup, ButtonType _BtnType,
			Rect _ButtonRect = new Rect (), string _RadioButtonGroupName = "")
		{
			gObj =                  _gObj;
			BtnArea =             _BtnArea;
			ButtonGroupType =     _ButtonGroup;
			BtnType  =            _BtnType;
			// Registers this instance in its ButtonsGroup straight away and copies that group's
			// current enabled state.
			BtnGroup =            ButtonsGroup.CreateButtonsGroup (_ButtonGroup, this);
			bEnabled =            BtnGroup.bEnabled;
			ButtonRect =          _ButtonRect;
			RadioButtonGroupName = _RadioButtonGroupName;
		}
	}// ButtonObjParams
}//namespace EngineObjects
