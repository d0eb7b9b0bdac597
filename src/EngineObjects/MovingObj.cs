/*
 * Moves GameObjects toward a target over a set time, one step per Move call. The constructor
 * records the target, stores the full displacement as shift, links itself into
 * GeneralGameObject.GeneralObjectsList (reusing an existing entry) and joins the static MovObjects
 * list. Move walks that list each frame, adds the frame's share of shift and, once timer reaches
 * 1, snaps to FinalPos, broadcasts "MovementFinished" and removes the entry. In local-shift mode
 * the transform is not moved; the offset goes to DraggedObj.CurrentDraggedObj.AdditionalShift.
 * Stop and StopAll remove entries without the finish step.
 */
using UnityEngine;
using System.Collections.Generic;

using Callback = System.Action<object>;

namespace EngineObjects
{
	public class MovingObj
	{
		public static float TimeDelta;
		public static bool bNullObjMet = false;

		public GameObject gObj = null;
		public Vector3 FinalPos;
		/// <summary>
		/// Seconds the move takes: timer advances by deltaTime / TimeScale, so it reaches 1 after
		/// TimeScale seconds.
		/// </summary>
		public float TimeScale = 1.0f;
		public float timer;
		public Vector3 shift;
		public bool bMoving;
		public bool bDeleteWhenFinish = true;
		public bool bItIsLocalShift;
		public bool bWaypointFollowing;
		public bool bLockWhenFinish;
		public int WaypointCntr;
		public bool bBadObject;
		public string name;
		public Vector3[] Trajectory;
		public int nPointsInTrajectory;

		public static List<MovingObj> MovObjects = null;

		////////////////////////////////////////////////////////
		////////////////////////////////////////////////////////
		// Creating a moving object with it's target vector
		public MovingObj(GameObject _gObj, Vector3 _FinalPos, bool _bItIsLocalShift, bool _bDeleteWhenFinish = false, float _TimeScale = 1.0f, bool _bLockWhenFinish = false)
		{
			// A null object leaves this instance unregistered with default fields, so nothing
			// moves.
			if (_gObj == null) return;
			if (MovObjects == null) MovObjects = new List<MovingObj>();

			name = _gObj.name;
			TimeScale = _TimeScale;
			FinalPos = _FinalPos;
			gObj = _gObj;
			bLockWhenFinish = _bLockWhenFinish;
			bDeleteWhenFinish = _bDeleteWhenFinish;
			bItIsLocalShift = _bItIsLocalShift;

			Vector3 tmpPos;

			if (!bItIsLocalShift) tmpPos = gObj.transform.position;
			else tmpPos = gObj.transform.localPosition;

			bMoving = true;
			timer = 0f;
			// Whole displacement for timer 0 to 1; e.g. from (0,0,0) to (4,0,0) it is (4,0,0).
			shift = FinalPos - tmpPos;

			if (bItIsLocalShift)
			{
				// In local-shift mode FinalPos is itself the offset, not a position to reach.
				shift = FinalPos;
			}

			GeneralGameObject genObj = null;

			if (GeneralGameObject.GeneralObjectsList.ContainsKey(gObj))
			{
				genObj = GeneralGameObject.GeneralObjectsList[gObj];
				genObj.mObj = this;
			}
			else
			{
				genObj = new GeneralGameObject(this);
				genObj.gObj = gObj;
			}

			MovObjects.Add(this);
		}

		// Crates MovingObj and adds it to a MovingObjects list
		public static void CreateMovingObject(GameObject _gObj, Vector3 _FinalPos, bool _bItIsLocalShift = false, bool _bDeleteWhenFinish = false, float _TimeScale = 1.0f, bool _bLockWhenFinish = false)
		{
			MovingObj MovObj = new MovingObj(_gObj, _FinalPos, _bItIsLocalShift, _bDeleteWhenFinish, _TimeScale, _bLockWhenFinish);
		}

		/// <summary>
		/// This methon completely clears the list of Moving Objects
		/// </summary>
		public static void ClearList()
		{
			if (MovObjects != null)
			{
				MovObjects.Clear();
			}
		}

		////////////////////////////////////////////////////////
		////////////////////////////////////////////////////////
		/// <summary>
		/// This method goes through all Moving Objects one by one and calculates their state (perfoms move)
		/// </summary>
		public static void Move()
		{
			if (MovObjects == null) return;
			if (MovObjects.Count == 0) return;

			TimeDelta = Time.deltaTime;

			// Walks backwards so RemoveAt on the current entry does not skip the next one.
			for (int i = MovObjects.Count - 1; i >= 0; --i)
			{
				MovingObj mObj = MovObjects[i];

				// Unity reports a destroyed GameObject as equal to null; such entries are dropped
				// and, if still registered, taken off the z stack.
				if (mObj.gObj == null)
				{
					bNullObjMet = true;
					int tmpIdx = MovObjects.IndexOf(mObj);
					MovObjects.RemoveAt(tmpIdx);

					if (GeneralGameObject.GeneralObjectsList.ContainsKey(mObj.gObj))
					{
						GeneralGameObject genObj = GeneralGameObject.GeneralObjectsList[mObj.gObj];
						zStackManager.RemoveFrom_zStack(genObj);
					}
					continue;
				}

				if (!mObj.bBadObject)
				{
					if (mObj.bWaypointFollowing)
					{
						// Waypoint mode places one Trajectory point per call regardless of time,
						// and after the last point sets timer to 1 so the finish step runs in the
						// same call.
						if (!mObj.bItIsLocalShift) mObj.gObj.transform.position = mObj.Trajectory[mObj.WaypointCntr];
						else mObj.gObj.transform.localPosition = mObj.Trajectory[mObj.WaypointCntr];

						mObj.WaypointCntr++;
						if (mObj.WaypointCntr >= mObj.nPointsInTrajectory)
						{
							mObj.bWaypointFollowing = false;
							mObj.timer = 1.0f;
						}
					}
					else
					{
						// Example: TimeScale 2 and a 0.5 s frame give timeDelta 0.25, so a shift
						// of (4,0,0) moves 1 unit per frame and timer hits 1 after four frames.
						float timeDelta = TimeDelta / mObj.TimeScale;
						mObj.timer += timeDelta;

						Vector3 tmpPos;

						if (!mObj.bItIsLocalShift)
						{
							tmpPos = mObj.gObj.transform.position;
							tmpPos = tmpPos + timeDelta * mObj.shift;
						}
						else
						{
							// Local mode is absolute in timer rather than incremental: the offset
							// is always timer times shift, with z forced to 0 below.
							tmpPos = mObj.timer * mObj.shift;
						}

						if (!mObj.bItIsLocalShift) mObj.gObj.transform.position = tmpPos;
						else
						{
							tmpPos.z = 0.0f;

							if (DraggedObj.CurrentDraggedObj != null)
							{
								DraggedObj.CurrentDraggedObj.AdditionalShift = tmpPos;
							}
						}
					}
				}

				////////////////////////////////////////////////////////
				////////////////////////////////////////////////////////
				//Если интерполированный объект оказался в новой позиции, выполняем финишные действия
				//и удаляем этот объект из списка интерполированых
				if (mObj.timer >= 1.0f)
				{

					// Snapping removes the overshoot of the last step, since timer usually passes
					// 1 by part of a frame.
					if (!mObj.bItIsLocalShift) mObj.gObj.transform.position = mObj.FinalPos;
					else
					{
						if (DraggedObj.CurrentDraggedObj != null)
						{
							DraggedObj.CurrentDraggedObj.AdditionalShift = mObj.shift;
						}
					}

					// Marks the move done before the "MovementFinished" broadcast below, whose
					// listeners receive this MovingObj while it is still registered and still in
					// MovObjects.
					mObj.bMoving = false;

					// helper gameobject bound to this final action that is broadcasted
					Messenger.Broadcast("MovementFinished", mObj);

					// Locks the button on the object's registry entry and then deletes that entry;
					// btnObj must be set on it.
					if (mObj.bLockWhenFinish && mObj != null && GeneralGameObject.GeneralObjectsList.ContainsKey(mObj.gObj))
					{
						GeneralGameObject genObj = GeneralGameObject.GeneralObjectsList[mObj.gObj];
						genObj.btnObj.bLocked = true;
						GeneralGameObject.Delete(genObj);
					}

					if (mObj.bDeleteWhenFinish)
					{
                        GameObject Obj = mObj.gObj;
                                                  
                        if (GeneralGameObject.GeneralObjectsList.ContainsKey(Obj))
                        {
                            GeneralGameObject genObj = GeneralGameObject.GeneralObjectsList[Obj];
                            genObj.mObj = null;

                            GeneralGameObject.CheckAndDelete(Obj);
                        }

						// The entry leaves the list here, and mObj becomes null so the Stop call
						// below has nothing left to do.
						int tmpIdx = MovObjects.IndexOf(mObj);
						if (tmpIdx >= 0) MovObjects.RemoveAt(tmpIdx);
						mObj = null;
					}

					// For entries not deleted above, this removes the finished move from the list,
					// so a finished entry is not processed again.
					Stop(mObj);
				}
			}
		}

		/// <summary>
		/// Removes the entry by reference; assigning null to the parameter only clears the local
		/// copy.
		/// </summary>
		public static void Stop(EngineObjects.MovingObj mObj)
		{
			if (mObj != null)
			{
				int idx = MovObjects.IndexOf(mObj);
				if(idx >= 0)
					MovObjects.RemoveAt(idx);

				mObj = null;
			}
		}

		/// <summary>
		/// Removes every entry without snapping to FinalPos or broadcasting, so objects stay where
		/// they are.
		/// </summary>
		public static void StopAll()
		{
			if (MovObjects == null) return;

			for (int i = MovObjects.Count - 1; i >= 0; --i)
			{
				MovingObj mObj = MovObjects[i];
				Stop(mObj);
			}
		}
	}
}
