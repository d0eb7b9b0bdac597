/*
 * Drives a touch-button layer: it builds textured quad objects, wraps them as ButtonObjParams and
 * hit-tests the pointer against them once per frame. CreateButtonObj registers each button in
 * ButtonsList, and constructing its ButtonObjParams also adds it to a ButtonsGroup, so lock and
 * enable state can be read per button or per group. CheckButtons runs each frame. It picks the
 * nearest touched button into the shared ClickedButton field, then starts a drag, switches a radio
 * group, or plays the click sound for it. ClearLists keeps only Interface buttons between screens.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

namespace  EngineObjects
{
	public class ButtonObj  {

		/// <summary>
		/// Every registered button, keyed by its scene object; CheckButtons does nothing until the
		/// first button is created and this becomes non-null.
		/// </summary>
		public static Dictionary<GameObject,ButtonObjParams> ButtonsList;
		/// <summary>
		/// Name-to-object cache; CreateButtonObj reuses an entry only when its material texture
		/// matches the requested path's file name.
		/// </summary>
		private static Dictionary <string, GameObject> CreatedObjects;

		/// <summary>
		/// Radio buttons listed by group name; buttons created without a name share the "" group.
		/// </summary>
		private static Dictionary <string, List<ButtonObjParams> > RadioButtons;
		/// <summary>
		/// When false, valid clicks stay silent; locking is unaffected.
		/// </summary>
		public static bool bAllowSingleClick = true;
		public static bool bNullObjMet=false;
		/// <summary>
		/// Set by CheckButtons_Rect during hit testing and read by CheckClick in the same frame.
		/// </summary>
		public static ButtonObjParams  ClickedButton;


		// clearing all buttons arrays and lists
		public static void ClearLists()
		{
			if (CreatedObjects != null)	CreatedObjects.Clear();
			if (RadioButtons != null)	RadioButtons.Clear();
			if (ButtonsList != null)
			{
				// Rebuilt into a new dictionary instead of removing during enumeration, which
				// Dictionary does not allow; Unity's null comparison also drops entries whose
				// objects were destroyed.
				Dictionary<GameObject,ButtonObjParams> NewButtonsList = new Dictionary<GameObject,ButtonObjParams> ();
				foreach (KeyValuePair <GameObject, ButtonObjParams> Btn in ButtonsList)
				{
					if (Btn.Value == null || Btn.Value.gObj == null)
						continue;
					if (Btn.Value.ButtonGroupType == ButtonGroupType.Interface && Btn.Key != null)
						NewButtonsList.Add (Btn.Key, Btn.Value);
				}
				ButtonsList = NewButtonsList;
			}
		}//ClearLists


		// ------------------------   CREATING BUTTONS --------------------

		// Create ButtonObject without Box Colliders, rectangle-free version. For creating new Button object
		public static GameObject CreateObjectFromTexture (string ObjectName, string PathToObjTexture, float rotation = 0 )
		{
			GameObject NewObj;
			// A missing texture is retried with a "_copy" suffix; if both loads fail, tex is null
			// and the width read below throws.
			Texture2D tex = Resources.Load<Texture2D> (PathToObjTexture);
			if (tex == null)
				tex = Resources.Load<Texture2D> (PathToObjTexture + "_copy");

			float posX = tex.width;
			float posY = tex.height;

			// Only exact quarter turns of 90, -90 and 270 swap the quad's width and height; 180
			// keeps the texture's proportions.
			switch ((int)rotation)
			{
			case 90: case -90: case 270:

				posX = tex.height;
				posY = tex.width;
				break;
			}

			NewObj = new GameObject (ObjectName);
			NewObj.AddComponent<MeshFilter> ();
			MeshFilter mf = NewObj.GetComponent<MeshFilter> ();
			Rect rectUV = new Rect (0f, 0f, posX, posY);
			Mesh mesh = IM_MeshUtils. CreateRectMesh (posX, posY, 1f);
			mf.sharedMesh = mesh;
			mf. sharedMesh. name = NewObj.name;

			Shader sh = null;
			Material mat = null;
			// ETC_RGB4 textures have no alpha channel, so a separate alpha texture with the same
			// name is loaded from the "Alpha8" folder and bound to "_AlphaMap".
			if (tex.format != TextureFormat.ETC_RGB4 && tex.format != TextureFormat.ETC_RGB4_3DS) {
				sh = Shader.Find ("Unlit/AlphaSelfIllumWithFade");
				if (sh == null)
					sh = Shader.Find ("Unlit/Transparent");
				mat = new Material (sh);
			} else {
				sh = Shader.Find ("Unlit/AndroidTransparentCaltavel");
				Texture2D texAlpha8 = Resources.Load<Texture2D> ("Alpha8/" + tex.name);
				mat = new Material (sh);
				mat.SetTexture ("_AlphaMap", texAlpha8);
			}
			mat. mainTexture = tex;

			NewObj.AddComponent<MeshRenderer> ();
			NewObj.GetComponent<Renderer> ().material = mat;


			// UVs are rotated by -90 degrees per whole quarter turn about the UV origin. For
			// rotation 90, (1,0) becomes (0,-1). For rotation 45, (int)(0.5) is 0, so the loop
			// applies an identity rotation.
			if (rotation != 0f) {
				Vector2[] mv2 = mesh.uv;
				for (int i=0; i<mv2.Length; i++) {
					Quaternion q = Quaternion.Euler (0f, 0f, -90 * (int)(rotation / 90f));
					mv2[i] = q * mv2[i];
				}
				mesh.uv = mv2;
			}

			return NewObj;
		}//CreateObjectFromTexture


		// Create ButtonObject without Box Colliders, rectangle-free version. For creating new Button object
		public static GameObject CreateObjectFromTexture (string ObjectName, Texture tex, Vector2 ForceToSize = new Vector2 ())
		{
			GameObject NewObj;
			float posX = tex.width;
			float posY = tex.height;

			// The default (0,0) means "use the texture's own size"; any other value sets the
			// quad's size directly.
			if (ForceToSize != new Vector2 ())
			{
				posX = ForceToSize.x;
				posY = ForceToSize.y;
			}

			NewObj = new GameObject (ObjectName);
			NewObj.AddComponent<MeshFilter> ();
			MeshFilter mf = NewObj.GetComponent<MeshFilter> ();
			Rect rectUV = new Rect (0f, 0f, posX, posY);
			Mesh mesh = IM_MeshUtils. CreateRectMesh (posX, posY, 1f);
			mf.sharedMesh = mesh;
			mf. sharedMesh. name = NewObj.name;

			Shader sh = null;
			Material mat = null;
			if (((Texture2D)tex).format != TextureFormat.ETC_RGB4 && ((Texture2D)tex).format != TextureFormat.ETC_RGB4_3DS) {
				sh = Shader.Find ("Unlit/AlphaSelfIllumWithFade");
				if (sh == null)
					sh = Shader.Find ("Unlit/Transparent");
				mat = new Material (sh);
			} else {
				sh = Shader.Find ("Unlit/AndroidTransparentCaltavel");
				Texture2D texAlpha8 = Resources.Load<Texture2D> ("Alpha8/" + tex.name);
				mat = new Material (sh);
				mat.SetTexture ("_AlphaMap", texAlpha8);
			}
			mat. mainTexture = tex;


			NewObj.AddComponent<MeshRenderer> ();
			NewObj.GetComponent<Renderer>().material = mat;
			return NewObj;
		}//CreateObjectFromTexture


		// Main method for creating Button objects
		public static ButtonObjParams  CreateButtonObj(string ObjectName, string PathToObjTexture, 
		                                              bool _bLockOwnGroup, bool _bLockAllGroups, float LockingInterval, 
		                                              ButtonAreaType BtnArea = ButtonAreaType.Button, 
		                                              ButtonGroupType ButtonGroup = ButtonGroupType.Interface, 
		                                              ButtonType BtnType = ButtonType.TouchButton)
		{
			if (string.IsNullOrEmpty (ObjectName) || string.IsNullOrEmpty (PathToObjTexture))
				return null;
			GameObject gObj = null;
			if (CreatedObjects == null) 	CreatedObjects = new Dictionary<string, GameObject>();
			if (CreatedObjects.ContainsKey (ObjectName)) 
			{
				GameObject go = CreatedObjects[ObjectName];
				// The cached object is reused only if its texture name equals the path's file name
				// without extension, both trimmed.
				if (go.GetComponent<Renderer>().sharedMaterial.mainTexture.name.Trim()== Path.GetFileNameWithoutExtension (PathToObjTexture).Trim())
					gObj = CreatedObjects[ObjectName];
			}
			else
				gObj=CreateObjectFromTexture(ObjectName, PathToObjTexture);

			Rect r = new Rect ();
			// Interface buttons smaller than 200 units on either axis get a BoxCollider enlarged
			// to at least 200 on that axis, for example a 120x300 renderer gets a 200x300
			// collider. Other groups keep no collider and are hit-tested by renderer bounds.
			if (ButtonGroup == ButtonGroupType.Interface)
			{
				if (gObj.GetComponent<Renderer>().bounds.size.x<200 || gObj.GetComponent<Renderer>().bounds.size.y<200)
				{
					BoxCollider Bcol=gObj.AddComponent<BoxCollider>();
					Bounds Bds = Bcol.bounds;
					Vector3 vt = gObj.GetComponent<Renderer>().bounds.size;
					if (vt.x<200) vt.x=200;
					if (vt.y<200) vt.y=200;
					Bcol.size =vt;
					r.height=vt.y;
					r.width=vt.x;
					r.center = Bcol.center;
				}
			}

			if (ButtonsList == null)	        ButtonsList = new Dictionary<GameObject, ButtonObjParams> ();
			ButtonObjParams NewButton = null;
				NewButton = new ButtonObjParams(gObj, BtnArea, ButtonGroup, BtnType);

			// Dictionary.Add throws if this object is already registered; the GameObject overload
			// below replaces existing entries instead.
			ButtonsList.Add(NewButton.gObj, NewButton);
			return NewButton;
		}//CreateButtonObj


		/// <summary>
		/// Removes the object only from ButtonsList; its ButtonsGroup and radio-group membership
		/// are left as they are.
		/// </summary>
		public static void DeleteButton (GameObject gObj)
		{	
			if (ButtonsList != null && ButtonsList.ContainsKey(gObj))
				ButtonsList.Remove (gObj);
		}


		// This method is used for extending functionality of new Buttons. For example, Radio buttons
		public static ButtonObjParams  CreateButtonObj(GameObject gObj, 
		                                              ButtonAreaType BtnArea = ButtonAreaType.Button, 
		                                              ButtonGroupType ButtonGroup = ButtonGroupType.Interface, 
		                                              ButtonType BtnType = ButtonType.TouchButton, 
		                                              Rect r = new Rect(), 
		                                              string RadioButtonGroupName = "")
		{
			if (gObj == null)
				return null;
			if (ButtonsList == null)
				ButtonsList = new Dictionary<GameObject, ButtonObjParams> ();
			
			// Constructing the params already adds them to their ButtonsGroup. The old ButtonsList
			// entry for the same object is then dropped, so re-registering an object replaces its
			// params.
			ButtonObjParams NewButton = new ButtonObjParams(gObj, BtnArea, ButtonGroup, BtnType, r, RadioButtonGroupName);
			DeleteButton (gObj);
			if ( !ButtonsList.ContainsKey(gObj))
			{
				if (BtnType == ButtonType.RadioButton)
				{
					List<ButtonObjParams> RadioButtonsList = null;
					if (RadioButtons == null)
					{
						RadioButtons = new Dictionary<string, List<ButtonObjParams>>();
						RadioButtonsList = new List<ButtonObjParams>();
						RadioButtons.Add(RadioButtonGroupName, RadioButtonsList);
					}
					else
					if (RadioButtons.ContainsKey(RadioButtonGroupName))
					{
						RadioButtonsList = RadioButtons[RadioButtonGroupName];
					}
					else
					{
						RadioButtonsList = new List<ButtonObjParams>();
						RadioButtons.Add(RadioButtonGroupName, RadioButtonsList);
					}

					RadioButtonsList.Add (NewButton);
				}
				ButtonsList.Add (NewButton.gObj, NewButton);

				// Links the button to the object's GeneralGameObject; an existing one just has its
				// btnObj pointed at the new params.
				if (GeneralGameObject.GeneralObjectsList == null) 
					GeneralGameObject.GeneralObjectsList = new Dictionary<GameObject, GeneralGameObject> ();
				if (!GeneralGameObject.GeneralObjectsList.ContainsKey (gObj)) 
				{
					GeneralGameObject GenObj = new GeneralGameObject (NewButton);
				}
				else
				{
					GeneralGameObject GenObj = GeneralGameObject.GeneralObjectsList[gObj];
					GenObj.btnObj=NewButton;
				}
			}

			return NewButton;
		}//CreateButtonObj


		// Switching radio buttons with the same radio group, deactivating their locking
		public static void SwitchRadioButton(ButtonObjParams btnObj)
		{
			// Broadcasts "RadioButtonReleased" with the clicked button before the group is
			// unlocked. It then unlocks every member and locks the clicked one, so the selected
			// radio button ignores further clicks until another member is chosen.
			List<ButtonObjParams> RadioBtns = RadioButtons.SafeGet(btnObj.RadioButtonGroupName);
			Messenger.Broadcast <ButtonObjParams> ("RadioButtonReleased", btnObj);
			if (RadioBtns != null) foreach (ButtonObjParams RadioButton in RadioBtns)	RadioButton.bLocked = false;
			btnObj.bLocked = true;
		}//SwitchRadioButton


		// Setting button inactive but working
		public static void ActivateButton( ButtonGroupType ButtonGrpType, string PartOfButtonName, bool bSetActive){
			// The group must already exist in GroupsList, or the indexer throws. Names match
			// case-insensitively by substring, and only the first match is changed. Hiding its
			// renderer also removes it from hit testing.
			ButtonsGroup btnGroup = ButtonsGroup.GroupsList[ButtonGrpType];
			foreach (ButtonObjParams BtnOBj_In_Group in btnGroup.ButtonsInGroup) 
			{
				if (BtnOBj_In_Group.gObj==null) 
					continue;
				if (BtnOBj_In_Group.gObj.name.ToLower().Contains(PartOfButtonName.ToLower()))
				{
					Renderer render = BtnOBj_In_Group.gObj.GetComponent<Renderer>();
					if (render != null) render.enabled = bSetActive;
					BtnOBj_In_Group.bLocked=!bSetActive;
					break;
				}
			}
		}//ActivateButton
		
		/// <summary>
		/// Copies the BoxCollider's world bounds into ButtonRect; buttons without a collider keep
		/// their old rectangle.
		/// </summary>
		public static void RenewButtonRectangleParams(ButtonObjParams Btn)
		{
			BoxCollider comp = Btn.gObj.GetComponent<BoxCollider>();
			if (comp != null) 
				Btn.ButtonRect = new Rect (comp.bounds.min.x, comp.bounds.min.y, comp.bounds.size.x, comp.bounds.size.y);
		}// RenewButtonRectangleParams

		#region check buttons
		// Main button checking method in each frame
		private static void CheckClick()
		{
			// The returned array is never null, so this block runs whenever a button was picked.
			ButtonObjParams[] PosibleCandidates = CheckButtons_Rect ();
			if (PosibleCandidates != null && ClickedButton != null) 
			{
				if (ClickedButton.ButtonGroupType == ButtonGroupType.SliderPointer)
				{
					DraggedObj.CurrentDraggedObj =  new DraggedObj(ClickedButton.gObj, false);
				}
				// Draggables start a drag only while LockAllGroups is not in force; slider
				// pointers always start one, with the false argument.
				if (ClickedButton.ButtonGroupType == ButtonGroupType.Draggable && !ButtonsGroup.bAllLocked)
				{
					DraggedObj.CurrentDraggedObj =  new DraggedObj(ClickedButton.gObj);
				}

				if (ClickedButton.BtnType == ButtonType.RadioButton) {
					ButtonObj.SwitchRadioButton (ClickedButton);
				}
			}

			// A radio button was just locked by SwitchRadioButton, so selecting one plays no
			// single-click sound.
			if (ClickedButton != null && !ClickedButton.bLocked && !ClickedButton.BtnGroup.bLocked && bAllowSingleClick)
				SoundObject.PlaySound ("Service/AudioSingleClick");
		}


		private static ButtonObjParams[] CheckButtons_Rect ()
		{
			// Only the ray origin's x and y are compared with button bounds; depth is settled
			// separately by transform z.
			Vector3 MousePosition = InputMT.mousePosition;
			Ray ray = Camera.main.ScreenPointToRay (MousePosition);
			Vector3 pos = ray.origin;
			float MinZPosition = Mathf.Infinity;

			ButtonObjParams[] ClickedBtns = new ButtonObjParams [ButtonsList.Count];
			int CurPosClickBtn=0;
			foreach (KeyValuePair<GameObject,ButtonObjParams> BtnInfo in ButtonsList) 
			{
				if (BtnInfo.Value == null)
					continue;

				GameObject go=BtnInfo.Value.gObj;
				if (go == null)
					continue;

				Renderer rend = go.GetComponent<Renderer>();
				if (rend != null && !rend.enabled)
					continue;

				bool bTouched = false;
				BoxCollider Bcol = go.GetComponent<BoxCollider> ();
				// Precedence: renderer bounds when there is no collider, then collider box, and
				// finally the stored rectangle or Min/Max offsets for objects with neither.
				if (rend != null && Bcol == null)
				{
					Bounds bounds =rend.bounds;			
					bTouched = pos.x >= bounds.min.x && pos.y >= bounds.min.y && pos.x <=  bounds.max.x && pos.y <= bounds.max.y;
				}
				else
				if (Bcol != null)
				{	
					Vector3 MinV = go.transform.position + Bcol.center - Bcol.bounds.extents;
					Vector3 MaxV = go.transform.position + Bcol.center + Bcol.bounds.extents;
					bTouched = pos.x >= MinV.x && pos.y >= MinV.y &&
						pos.x <=  MaxV.x && pos.y <= MaxV.y;
				}
				else
				{
					Rect r=BtnInfo.Value.ButtonRect;
					if (r.width == 0 || r.height == 0)
					{
						// Fixed buttons test offsets from the parent's position, and an object
						// with no parent is skipped. With the default infinite offsets this test
						// never matches, while the movable form below always matches.
						if (!BtnInfo.Value.bButtonCanMove)
						{
							if (go.transform.parent == null)
								continue;
							Vector3 coord = go.transform.parent.position;
							bTouched = pos.x >= (coord.x+BtnInfo.Value.MinX) && pos.y >= (coord.y+BtnInfo.Value.MinY) &&
								pos.x <= (coord.x+BtnInfo.Value.MaxX) && pos.y <= (coord.y+BtnInfo.Value.MaxY);
						}
						else
						{
							Vector3 coord = go.transform.position;
							bTouched = pos.x >= (coord.x-BtnInfo.Value.MinX) && pos.y >= (coord.y-BtnInfo.Value.MinY) &&
								pos.x <= (coord.x+BtnInfo.Value.MaxX) && pos.y <= (coord.y+BtnInfo.Value.MaxY);
						}
					}
					else
						bTouched = pos.x >= r.xMin && pos.y >= r.yMin && pos.x <=  r.xMax && pos.y <= r.yMax;
				}

				if (bTouched)
				{
					// Keeps the smallest z seen so far, and ties go to the later entry. Non-Button
					// areas still raise the bar, so they block Button areas iterated after them.
					// Each new nearest button is appended, so buttons at z 5 then z 2 give [z5,
					// z2, null...], with z2 chosen.
					if (MinZPosition >= go.transform.position.z)
					{
						MinZPosition = go.transform.position.z;
						if (BtnInfo.Value.BtnArea == ButtonAreaType.Button)
						{
							ClickedButton = BtnInfo.Value;
							ClickedBtns[CurPosClickBtn]=ClickedButton; CurPosClickBtn++;
						}
					}
				}
			}
			
			// A pick that is locked, or whose group is locked, is discarded, so locked buttons
			// never reach CheckClick's actions.
			if (ClickedButton != null)
			{
				if (ClickedButton.bLocked || ClickedButton.BtnGroup.bLocked)
					ClickedButton = null;
			}

			return ClickedBtns;
		}//CheckButtons_Rect


		/// <summary>
		/// Per-frame entry point; returns at once until the first button has been registered.
		/// </summary>
		public static void CheckButtons()
		{	
			if (ButtonsList == null)  return;
			CheckClick();
		}//CheckButtons
		#endregion

	}//class ButtonObj
}// namespace  EngineObjects
