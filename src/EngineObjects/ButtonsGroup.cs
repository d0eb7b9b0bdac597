/*
 * Groups buttons by ButtonGroupType in the static GroupsList so they can be locked, disabled or
 * cleared together. ButtonObjParams creates groups lazily through CreateButtonsGroup, and the
 * first creation of each type broadcasts "GroupTypeCreated". Locking sets a per-group flag that
 * ButtonObj's hit test reads. LockAllGroups also sets bAllLocked, which stops drags from starting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace EngineObjects
{
	public class ButtonsGroup 
	{
		public List<ButtonObjParams> ButtonsInGroup;
		public ButtonGroupType GroupType;
		public bool bLocked, bEnabled=true;
		public static bool bAllLocked=false;

		public ButtonsGroup (ButtonGroupType _GroupType)
		{
			GroupType = _GroupType;
		}

		public static Dictionary <ButtonGroupType, ButtonsGroup> GroupsList = null;
		public static ButtonsGroup CreateButtonsGroup (ButtonGroupType _GroupType, ButtonObjParams  Button)
		{
			ButtonsGroup Group = null;
			if (GroupsList == null) GroupsList = new Dictionary<ButtonGroupType, ButtonsGroup>();
			if ( !GroupsList.ContainsKey(_GroupType))
			{
				Group = new ButtonsGroup (_GroupType);

				Group.ButtonsInGroup = new List<ButtonObjParams>(); 
				GroupsList.Add (_GroupType, Group);
				Messenger.Broadcast <ButtonGroupType> ("GroupTypeCreated", _GroupType);
			}
			else Group = GroupsList[_GroupType];
			Group.ButtonsInGroup.Add(Button);
			// The index records the position at insertion and is not updated when earlier buttons
			// are removed.
			Button.IndexInButtonGroup = Group.ButtonsInGroup.IndexOf (Button);
			
			return Group;
		}//CreateButtonsGroup


		/// <summary>
		/// Disabling is separate from locking: it clears bEnabled and broadcasts "BtnDisabled" only
		/// for buttons that were still enabled, and nothing here re-enables them.
		/// </summary>
		public static void DisableAll (ButtonGroupType _GroupType)
		{
			if (GroupsList == null || !GroupsList.ContainsKey(_GroupType))
				return;
			ButtonsGroup btnGroup = ButtonsGroup.GroupsList[_GroupType];
			btnGroup.bEnabled = false;
			foreach (ButtonObjParams Btn in btnGroup.ButtonsInGroup) 
			{
				if (Btn.bEnabled)
				{
					Btn.bEnabled = false;
					Messenger.Broadcast <ButtonObjParams> ("BtnDisabled", Btn);
				}
			}
		}


		public static void LockAll (ButtonGroupType _GroupType)
		{
			if (GroupsList == null)
				return;
			if ( !GroupsList.ContainsKey(_GroupType))
				return;

			ButtonsGroup btnGroup = ButtonsGroup.GroupsList[_GroupType];
			btnGroup.bLocked = true;
		}


		public static void UnlockAll (ButtonGroupType _GroupType)
		{
			if (GroupsList == null)
				return;
			if ( !GroupsList.ContainsKey(_GroupType))
				return;
			ButtonsGroup btnGroup = ButtonsGroup.GroupsList[_GroupType];
			btnGroup.bLocked = false;
		}//UnlockAll


		public static void LockAllGroups ()
		{
			// The global flag is set before the null check, so drags stay blocked even when no
			// group exists yet.
			ButtonsGroup.bAllLocked = true;
			if (GroupsList == null)
				return;
			foreach (KeyValuePair < ButtonGroupType, ButtonsGroup > Btngroup in GroupsList) 
			{
				ButtonsGroup.LockAll(Btngroup.Key);
			}
		}//LockAllGroups


		public static void UnlockAllGroups ()
		{
			ButtonsGroup.bAllLocked = false;
			if (GroupsList == null)
				return;
			foreach (KeyValuePair < ButtonGroupType, ButtonsGroup > Btngroup in GroupsList) 
			{
				ButtonsGroup.UnlockAll(Btngroup.Key);
			}
		}//UnlockAllGroups


		public static void ClearGroup (ButtonGroupType _GroupType)
		{
			// The group must exist, or the indexer throws; the group stays registered, with its
			// flags reset.
			ButtonsGroup btnGroup = ButtonsGroup.GroupsList[_GroupType];
			btnGroup.ButtonsInGroup.Clear();
			btnGroup.bLocked=false;
			btnGroup.bEnabled=true;
		}//ClearGroup



		/// <summary>
		/// Clears the members of every group except Interface, leaving every group type registered
		/// for later buttons.
		/// </summary>
		public static void ClearAllGroupsExceptInterface ()
		{
			if (GroupsList == null)
				return;
			foreach (KeyValuePair < ButtonGroupType, ButtonsGroup > Btngroup in ButtonsGroup.GroupsList) 
			{
				ButtonsGroup gr = Btngroup.Value;
				if (gr.GroupType != ButtonGroupType.Interface)
				{
					gr.ButtonsInGroup.Clear ();
					gr.bLocked = false;
					gr.bEnabled = true;
				}
			}
		}//ClearAllGroupsExceptInterface



		public static  void DeleteButton (ButtonObjParams btnObj)
		{
			if(btnObj == null) return;

			ButtonsGroup btnGroup = ButtonsGroup.GroupsList[btnObj.ButtonGroupType];
			btnGroup. ButtonsInGroup. Remove (btnObj);
			// Clearing the parameter affects only this local copy; callers keep their reference.
			btnObj = null;
		}//DeleteButton


		public static void DeleteGroup (ButtonGroupType _GroupType)
		{
			// The group is emptied and reset first, then removed from GroupsList. ClearGroup
			// throws for an unknown type before anything is removed.
			ButtonsGroup.ClearGroup (_GroupType);
			// here the group should be found again
			ButtonsGroup btnGroup = ButtonsGroup.GroupsList[_GroupType];
			ButtonsGroup.GroupsList.Remove(_GroupType);
			btnGroup = null;
		}// DeleteGroup


		public static void DeleteAllGroups ()
		{
			if (GroupsList == null)
				return;
			// Keys are copied into a list first, because removing from a Dictionary while
			// enumerating it throws.
			foreach (ButtonGroupType GroupKey in new List<ButtonGroupType> (ButtonsGroup.GroupsList.Keys)) 
			{
				DeleteGroup(GroupKey);
			}
		}	//DeleteAllGroups
	}	//class ButtonsGroup
}//namespace EngineObjects
