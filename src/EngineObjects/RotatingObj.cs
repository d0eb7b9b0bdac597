/*
 * Rotates GameObjects toward target Euler angles over a set time. The constructor stores start and
 * target angles and their difference as shift, links itself to a GeneralGameObject entry and joins
 * the static RotatingObjects list. Rotate, called once per frame with CommonVariables.TimeDelta,
 * adds timeDelta times shift to the current angles and, once timer reaches 1, snaps to FinalAngle
 * and broadcasts "RotationFinished". Entries with bDeleteWhenFinish are then removed from the list
 * and their registry link cleared.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EngineObjects
{
    public class RotatingObj {
        public static bool bNullObjMet = false;
        public static float TimeDelta;
        public static bool bRotatingObjects = false;

        public GameObject gObj = null;
        public Vector3 FinalAngle;
        public Vector3 OrigAngle;
        public float TimeScale = 1.0f;
        public float timer;
        public bool bRotating;
        public bool bDeleteWhenFinish = true;
        public bool bWaypointFollowing;
        public int WaypointCntr;
        public Vector3 shift;
        public bool bBadObject;
        public string name;
        public Vector3[] Trajectory;
        public int nPointsInTrajectory;

        public static List<RotatingObj> RotatingObjects = null;

        ////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////
        // Creating a roting object with it's target vector
        public RotatingObj(GameObject _gObj, Vector3 _FinalAngle, bool _bDeleteWhenFinish = false, float _TimeScale = 1.0f) {
            if (_gObj == null) return;

            TimeDelta = CommonVariables.TimeDelta;
            if(RotatingObjects == null) RotatingObjects = new List<RotatingObj>();

            gObj = _gObj;
            name = _gObj.name;
            // Start angles come from the world rotation, so shift is a world Euler difference;
            // e.g. (0,0,0) to (0,90,0) gives shift (0,90,0).
            OrigAngle = _gObj.transform.rotation.eulerAngles;
            TimeScale = _TimeScale;
            FinalAngle = _FinalAngle;
            bDeleteWhenFinish = _bDeleteWhenFinish;

            bRotating = true;
            timer = 0f;
            shift = FinalAngle - OrigAngle;

            GeneralGameObject genObj = null;

            if (GeneralGameObject.GeneralObjectsList.ContainsKey(gObj))
            {
                genObj = GeneralGameObject.GeneralObjectsList[gObj];
                genObj.rObj = this;
            }
            else
            {
                genObj = new GeneralGameObject(this);
                genObj.gObj = gObj;
            }

            RotatingObjects.Add(this);
        }

        /// <summary>
        /// This methon completely clears the list of Rotating Objects
        /// </summary>
        public static void ClearList()
        {
            if (RotatingObjects != null)
            {
                RotatingObjects.Clear();
            }
        }

        ////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////
        /// <summary>
        /// This method goes through all Rotating Objects one by one and calculates their state (performs rotation)
        /// </summary>
        public static void Rotate() {
            if (RotatingObjects == null) return;
           
            TimeDelta = CommonVariables.TimeDelta;

            // Backward walk keeps indices valid while entries are removed.
            for (int i = RotatingObjects.Count - 1; i >= 0; --i) {
                RotatingObj rObj = RotatingObjects[i];

                // Destroyed objects compare equal to null in Unity; their entries are dropped
                // without touching the registry.
                if (rObj.gObj == null) {
                    bNullObjMet = true;
                    int tmpIdx = RotatingObjects.IndexOf(rObj);
                    RotatingObjects.RemoveAt(tmpIdx);
                    continue;
                }

                if (!rObj.bBadObject) {
                    // Example: TimeScale 0.5 and a 0.1 s frame give timeDelta 0.2, so a (0,90,0)
                    // shift turns 18 degrees per frame and timer reaches 1 after five frames.
                    float timeDelta = TimeDelta / rObj.TimeScale;
                    rObj.timer += timeDelta;
                        
                    // Each step starts from the angles read back from the transform, not from
                    // OrigAngle, so any outside change to the rotation carries into the next step.
                    Vector3 tmpAngle = rObj.gObj.transform.rotation.eulerAngles ;
                        tmpAngle = tmpAngle + timeDelta * rObj.shift;

                    rObj.gObj.transform.eulerAngles = tmpAngle;
                }
                ////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////
                //Если интерполированный объект оказался в новой позиции, выполняем финишные действия
                //и удаляем этот объект из списка интерполированых
                if (rObj.timer >= 1.0f) {

                    // Snap removes the last step's overshoot of the target.
                    rObj.gObj.transform.eulerAngles = rObj.FinalAngle;
                    rObj.bRotating = false;

                    // helper gameobject bound to this final action that is broadcasted
                    Messenger.Broadcast("RotationFinished", rObj);

                    if (rObj.bDeleteWhenFinish) {

                        GameObject Obj = rObj.gObj;

                        // The entry is removed first, and rObj is set to null so nothing later in
                        // this iteration uses it.
                        int tmpIdx = RotatingObjects.IndexOf(rObj);
                        RotatingObjects.RemoveAt(tmpIdx);
                        rObj = null;

                        // Clears the rotation link on the registry entry before the object goes to
                        // CheckAndDelete.
                        GeneralGameObject genObj = GeneralGameObject.GeneralObjectsList[Obj];
                        genObj.rObj = null;
                        GeneralGameObject.CheckAndDelete(Obj);

                    }
                }
            }
        }
    }
}
