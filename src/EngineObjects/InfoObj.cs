/*
 * Opens stacked modal info panels. CreateInfoObject instantiates a prefab from Resources, puts a
 * tinted fading background behind it, scales it to the orthographic camera's view height and locks
 * every registered ButtonsGroup. CloseLastInfoObject reverses this for the newest panel. Open
 * panels sit in a static stack, with LastInfoObj pointing at the top one, and each panel takes two
 * z slots from a shared counter that closing gives back. While a panel is open it listens for
 * "GroupTypeCreated", so groups created on top of it are dropped from ButtonsGroup.GroupsList when
 * it closes, before the saved lock states are restored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace EngineObjects
{
    public class InfoObj
    {
        const float CamStep = 10.0f;

        GameObject Background = null;
        static Texture ScreenTex = null;
        int LockedGroupsCntr = 0;
        GameObject MainObj = null;
        Dictionary<string, string> ChildParentDictionary = null;
        Dictionary<string, GameObject> NameObjectDictionary = null;
        List<ButtonsGroup> CreatedButtonGroups = new List<ButtonsGroup>();
        /// <summary>
        /// One GroupState per group this panel locked, holding the lock flag the group had before;
        /// unlocking pops exactly LockedGroupsCntr of them, newest first.
        /// </summary>
        Stack PreviouslyLockedGroups = new Stack();

        class GroupState
        {
            public ButtonsGroup Grp;
            public bool bGrpLocked;
        };

        class CameraParams
        {
            public Vector3 pos;
            public float size;
            public float near;
            public float far;
        }

        CameraParams CamParams = null;
        bool bNoButtons = true;

        public InfoObj(GameObject _MainObj) { MainObj = _MainObj; }

        #region Creating / Closing Info
        /// <summary>
        /// Count of z slots in use by all open panels; GetZ takes one and ReleaseZ returns one, so
        /// slot n sits n Heap_zStep below zStackManager.Interface_z.
        /// </summary>
        static int zInfo_Idx = 0;
        static Stack InfoObjectsStack = new Stack();
        static InfoObj LastInfoObj = null;
        static int ObjCounter = 0;

        public static void CreateInfoObject(string PrefabName, float scale, Color col)
        {
            GameObject gInfo_Idx = UnityEngine.Object.Instantiate(Resources.Load(PrefabName)) as GameObject;
            LastInfoObj = new InfoObj(gInfo_Idx);

            // The static bounds field is reset to an empty Bounds before CalculateBounds measures
            // the prefab hierarchy, and the result is read back from that field below.
            EngineUtils.CalculatedBounds = new Bounds();
            EngineUtils.CalculateBounds(gInfo_Idx.transform);

            // The first slot goes to the background and the second to the panel, so the panel's z
            // is one Heap_zStep below its own background's; with one panel already open, the new
            // pair gets slots 2 and 3.
            float z_Interface = GetZ();

            ScreenTex = Resources.Load("Textures\\white_fon", typeof(Texture2D)) as Texture;
            LastInfoObj.Background = AlphaObj.CreateFadingScreen(col, ScreenTex, Camera.main.gameObject, true, 0, false, z_Interface);

			var z_Interface_screen = GetZ();

			// Factor is orthographicSize over the measured height, times scale; e.g.
			// orthographicSize 5, bounds height 2 and scale 1.5 give 3.75, while z scale stays 1.
			var FinalScale = Camera.main.orthographicSize / EngineUtils.CalculatedBounds.size.y * scale;
            gInfo_Idx.transform.localScale = new Vector3(FinalScale, FinalScale, 1.0f);

            gInfo_Idx.transform.position = new Vector3(gInfo_Idx.transform.position.x, gInfo_Idx.transform.position.y, z_Interface_screen); 
            InfoObjectsStack.Push(LastInfoObj);

            // Groups already in GroupsList at this point are locked; any added afterwards are
            // tracked through the "GroupTypeCreated" listener instead.
            LastInfoObj.LockExistingGroups();
        }
        
        static float GetZ() 
        {
            float z_Interface = zStackManager.Interface_z - zInfo_Idx * zStackManager.Heap_zStep;
            zInfo_Idx++;
            return z_Interface;
        }
        static void ReleaseZ() { zInfo_Idx--; }

        /// <summary>
        /// Expects at least one open panel. Undoes the newest CreateInfoObject: restores groups,
        /// pops the stack, destroys background and panel, and returns both z slots it took, one
        /// ReleaseZ per GetZ.
        /// </summary>
        public static void CloseLastInfoObject()
        {
            LastInfoObj.UnlockPreviouslyLockedGroups();

            InfoObjectsStack.Pop();
            ReleaseZ();

            UnityEngine.Object.Destroy(LastInfoObj.Background); 
            UnityEngine.Object.Destroy(LastInfoObj.MainObj);

            // The next panel down becomes current again, so the following close targets it.
            if(InfoObjectsStack.Count > 0)
                LastInfoObj = InfoObjectsStack.Peek() as InfoObj;
            else 
                LastInfoObj = null;

            ReleaseZ();

		}
        #endregion Creating / Closing Info

        void AddCreatedGroupToList(ButtonGroupType _GroupType)
        {
            CreatedButtonGroups.Add(ButtonsGroup.GroupsList[_GroupType]);
        }

        void LockExistingGroups()
        {
			// Stays registered while this panel is open; each group type announced in that time is
			// recorded in CreatedButtonGroups.
			Messenger.AddListener<ButtonGroupType>("GroupTypeCreated", AddCreatedGroupToList);

			foreach (KeyValuePair<ButtonGroupType, ButtonsGroup> group in ButtonsGroup.GroupsList)
            {
                bool bNeedToCreateGroup = true;
                // Skips a group this instance already saved, so a repeated call cannot overwrite
                // the saved original flag with true.
                foreach(GroupState grst in PreviouslyLockedGroups)
                {
                    if(grst.Grp == group.Value)
                    {
						bNeedToCreateGroup = false;
						break;
                    }
                }

                if (bNeedToCreateGroup)
                {
                    GroupState grst = new GroupState();
                    grst.Grp = group.Value;
                    // With an outer panel already open this saved flag is true, so closing the
                    // inner panel leaves groups locked and only closing the outer one restores
                    // their original state.
                    grst.bGrpLocked = group.Value.bLocked;

                    group.Value.bLocked = true;

                    PreviouslyLockedGroups.Push(grst);
                    LockedGroupsCntr++;
                }
            }
        }

        void UnlockPreviouslyLockedGroups()
        {
			// The listener is removed only while the event still has an entry in
			// Messenger.eventTable.
			if(Messenger.eventTable.ContainsKey("GroupTypeCreated"))
			{
				Messenger.RemoveListener<ButtonGroupType>("GroupTypeCreated", AddCreatedGroupToList);
			}

			// Groups created while the panel was open leave the global registry before any saved
			// states are restored.
			foreach (ButtonsGroup grp in CreatedButtonGroups)
            {
                ButtonsGroup.GroupsList.Remove(grp.GroupType);
			}

            CreatedButtonGroups.Clear();

            // Copied because the loop decrements LockedGroupsCntr itself.
            int cntr = LockedGroupsCntr;
            for (int i = 0; i < cntr; i++)
            {
                GroupState grst = (GroupState)PreviouslyLockedGroups.Pop();
                ButtonsGroup grp = grst.Grp;
                grp.bLocked = grst.bGrpLocked;

                LockedGroupsCntr--;
            }
       }

        void OnDestroy()
        {
            UnlockPreviouslyLockedGroups();
        }
    }
}
