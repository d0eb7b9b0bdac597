/*
 * Scales GameObjects toward a target localScale over a set time. Each constructor stores start and
 * target scale and their difference as shift, links itself to a GeneralGameObject and joins the
 * static ScalingObjects list. Scale, called once per frame, refreshes the shared TimeDelta from
 * CommonVariables.TimeDelta and adds timeDelta times shift to localScale. Once timer reaches 1 it
 * snaps to FinalScale and removes the entry through Stop. With bDeleteWhenFinish it also clears
 * the scale link on the registry entry and passes the object to GeneralGameObject.CheckAndDelete.
 */
using UnityEngine;
using System.Collections.Generic;

using Callback = System.Action<object>;

namespace EngineObjects {
    // Демо-объект "интерполированная игровая единица", с его вкладыванием в список интерполированных игровых единиц
    public class ScalingObj {
        public static bool bNullObjMet = false;
        public static float TimeDelta;
        public static bool bScalingObjects = false;

        public GameObject gObj = null;
        public Vector3 FinalScale;
        public Vector3 OrigScale;
        public float TimeScale = 1.0f;
        public float timer;
        public Vector3 shift;
        public bool bScaling;
        bool bDeleteWhenFinish = true;
        bool bBadObject;
        public string name;

        public static List<ScalingObj> ScalingObjects = null;

        ////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////
        // Creating a scaling object with it's target vector
        public ScalingObj(GameObject _gObj, Vector3 _FinalScale, bool _bDeleteWhenFinish = false, float _TimeScale = 1.0f) {
            if (_gObj == null) return;
            if (ScalingObjects == null) ScalingObjects = new List<ScalingObj>();

            name = _gObj.name;
            OrigScale = _gObj.transform.localScale;
            TimeScale = _TimeScale;
            FinalScale = _FinalScale;
            gObj = _gObj;
            bDeleteWhenFinish = _bDeleteWhenFinish;

            // Resets the shared static, not a per-object value; Scale overwrites it before use.
            TimeDelta = 0f;

            bScaling = true;
            timer = 0f;
            // E.g. from (1,1,1) to (2,2,2) shift is (1,1,1), the full change over timer 0 to 1.
            shift = FinalScale - OrigScale;

            GeneralGameObject genObj = null;

            if (GeneralGameObject.GeneralObjectsList.ContainsKey(gObj))
            {
                genObj = GeneralGameObject.GeneralObjectsList[gObj];
                genObj.sObj = this;
            }
            else
            {
                genObj = new GeneralGameObject(this);
                genObj.gObj = gObj;
            }

            ScalingObjects.Add(this);
        }

        /// <summary>
        /// Uniform overload: the float becomes the target for x, y and z alike. Unlike the Vector3
        /// overload, it always creates a new GeneralGameObject instead of looking up an existing
        /// entry.
        /// </summary>
        public ScalingObj(GameObject _gObj, float _FinalScale, bool _bDeleteWhenFinish = false, float _TimeScale = 1.0f) {
            if (_gObj == null) return;
            if (ScalingObjects == null) ScalingObjects = new List<ScalingObj>();

            name = _gObj.name;
            OrigScale = _gObj.transform.localScale;
            TimeScale = _TimeScale;
            FinalScale = new Vector3(_FinalScale, _FinalScale, _FinalScale);
            gObj = _gObj;
            bDeleteWhenFinish = _bDeleteWhenFinish;

            TimeDelta = 0f;

            bScaling = true;
            timer = 0f;
            shift = FinalScale - OrigScale;

            GeneralGameObject genObj = new GeneralGameObject(this);
            ScalingObjects.Add(this);
        }

        /// <summary>
        /// This methon completely clears the list of Scaling Objects
        /// </summary>
        public static void ClearList()
        {
            if (ScalingObjects != null)
            {
                ScalingObjects.Clear();
            }
        }

        ////////////////////////////////////////////////////////

        // suppose this as the static initializer
        public static void CreateScalingObj(GameObject _gObj, Vector3 _FinalScale, bool _bDeleteWhenFinish = false, float _TimeScale = 1.0f) {
            // The new instance is kept by the ScalingObjects list, not by this local variable.
            ScalingObj sObj = new ScalingObj(_gObj, _FinalScale, _bDeleteWhenFinish, _TimeScale);

        }

        ////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////
        /// <summary>
        /// This method goes through all Scaling Objects one by one and calculates their state (performs scaling)
        /// </summary>
        public static void Scale() {
            if (ScalingObjects == null) return;

            TimeDelta = CommonVariables.TimeDelta;

            // Backward walk so removals during the loop do not skip entries.
            for (int i = ScalingObjects.Count - 1; i >= 0; --i) {
                ScalingObj sObj = ScalingObjects[i];

                // Destroyed objects compare equal to null in Unity and are dropped from the list.
                if (sObj.gObj == null) {
                    bNullObjMet = true;
                    int tmpIdx = ScalingObjects.IndexOf(sObj);
                    ScalingObjects.RemoveAt(tmpIdx);
                    continue;
                }

                if (!sObj.bBadObject) {
                    // Example: TimeScale 0.5 and a 0.1 s frame give timeDelta 0.2, so shift
                    // (1,1,1) adds 0.2 per axis each frame and timer reaches 1 after five frames.
                    float timeDelta = TimeDelta / sObj.TimeScale;
                    sObj.timer += timeDelta;

                    Vector3 tmpScale = sObj.gObj.transform.localScale;
                        tmpScale = tmpScale + timeDelta * sObj.shift;

                    sObj.gObj.transform.localScale = tmpScale;
                }
                ////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////
                //Если интерполированный объект оказался в новой позиции, выполняем финишные действия
                //и удаляем этот объект из списка интерполированых
                if (sObj.timer >= 1.0f) {

                    // Snap corrects the overshoot of the last step before the entry is removed.
                    sObj.gObj.transform.localScale = sObj.FinalScale;
                    sObj.bScaling = false;

                    if (sObj.bDeleteWhenFinish) {

						// Stop only nulls its own parameter, so sObj still refers to the finished
						// entry and its gObj can be read next.
						Stop(sObj);

						GameObject Obj = sObj.gObj;
						sObj = null;

						// The indexer lookup expects the object to be in the registry.
						GeneralGameObject genObj = GeneralGameObject.GeneralObjectsList[Obj];
                        genObj.sObj = null;
                        GeneralGameObject.CheckAndDelete(Obj);
                    }
                    else Stop(sObj);
                }
            }
        }

        /// <summary>
        /// Removes the entry by reference if present; a null argument is ignored.
        /// </summary>
        public static void Stop(EngineObjects.ScalingObj ScObj) {
            if (ScObj == null)
            {
                return;
            }

            int idx = ScalingObjects.IndexOf(ScObj);
            if(idx >= 0)
                ScalingObjects.RemoveAt(idx);

            ScObj = null;
        }
    }
}
