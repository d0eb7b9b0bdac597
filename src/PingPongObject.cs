/*
 * Plays a back-and-forth animation of one parameter of a GameObject (position, Euler rotation,
 * local scale or alpha) through a helper GameObject carrying a PingPongObject component.
 * CreatePingPongObject builds the helper, fills its PingPongObj and adds it to CyclingObjects.
 * Start launches the StartChanging coroutine, which only sets each leg's target, shift and
 * duration and then waits. The per-frame stepping is in PingPongObj.ChangeState, which nothing in
 * this class calls, so it must be invoked each frame from outside. Once the run ends, the helper
 * removes itself from CyclingObjects and is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using System.Runtime.InteropServices;

using EngineObjects;

public class PingPongObject : MonoBehaviour
{
	public static List<PingPongObject> CyclingObjects = new List<PingPongObject>();
	public static float TimeDelta = 0.0f;

	/// <summary>
	/// Holds one animation's state; every parameter is carried as a Vector3, with alpha stored in x
	/// (copied into y and z when read).
	/// </summary>
	public class PingPongObj
    {
        public int NumOfCycles;

        public Vector3 ShiftLeft;
        public Vector3 ShiftRight;
        public Vector3 OrigState;

        public float Interval;
        public float SwingInterval;
        public int NumOfSwings;

        public Vector3 FinalState;
        public Vector3 StartState;
        public Vector3 CurrentState;

        public GameObject gObj;
        public float TimeScale = 1.0f;
        public float timer;
        public Vector3 shift;
        public string name;

        public enum ParamSelector { Position, Scale, Rotation, Transparency };
        public ParamSelector ParameterToChange;

        public PingPongObj(GameObject _gObj, Vector3 _ShiftLeft, Vector3 _ShiftRight, int _NumOfCycles = 2, float _Interval = 2.0f, ParamSelector _ParameterToChange = ParamSelector.Rotation)
        {
            NumOfCycles = _NumOfCycles;
            ShiftLeft = _ShiftLeft;
            ShiftRight = _ShiftRight;
            Interval = _Interval;
            ParameterToChange = _ParameterToChange;
            gObj = _gObj;

            // NumOfCycles 0 is timed as one cycle, which avoids division by zero; it also yields
            // NumOfSwings 0, which makes the coroutine loop forever.
            if (NumOfCycles == 0)
            {
                SwingInterval = Interval / 2.0f;
            }
            else
            {
                // Example: NumOfCycles 2 and Interval 2 give SwingInterval 0.5.
                SwingInterval = Interval / NumOfCycles / 2.0f;
            }

            if (NumOfCycles != 0)
            {
                // Equals 2 * NumOfCycles - 1, e.g. 3 full legs for 2 cycles; with a half leg at
                // each end the whole run lasts Interval: 0.25 + 3 * 0.5 + 0.25 = 2 seconds.
                NumOfSwings = (int)((NumOfCycles - 0.50f) / 0.50f);
            }
            else
            {
                NumOfSwings = 0;
            }
            
            name = _gObj.name;
            switch (ParameterToChange)
            {
                case ParamSelector.Position:
                    OrigState = gObj.transform.position;
                    break;
                case ParamSelector.Rotation:
                    OrigState = gObj.transform.eulerAngles;
                    break;
                case ParamSelector.Scale:
                    OrigState = gObj.transform.localScale;
                    break;
                case ParamSelector.Transparency:
                    // Alpha is read from the renderer's shared material rather than a per-renderer
                    // instance.
                    OrigState = Vector3.one * gObj.GetComponent<Renderer>().sharedMaterial.color.a;
                    break;
            }

        }

        /// <summary>
        /// Advances the current leg by the frame's share of shift; timer reaches 1 after TimeScale
        /// seconds, and from then on each call writes FinalState until the coroutine starts the
        /// next leg and resets timer.
        /// </summary>
        public void ChangeState()
        {
            PingPongObject.TimeDelta = CommonVariables.TimeDelta;

            float timeDelta = PingPongObject.TimeDelta / TimeScale;

            timer += timeDelta;
            CurrentState += timeDelta * shift;

            switch (ParameterToChange)
            {
                case ParamSelector.Position:
                    gObj.transform.position = CurrentState;
                    break;
                case ParamSelector.Rotation:
                    gObj.transform.eulerAngles = CurrentState;
                    break;
                case ParamSelector.Scale:
                    gObj.transform.localScale = CurrentState;
                    break;
                case ParamSelector.Transparency:
                    EngineObjects.AlphaObj.SetAlpha(gObj, CurrentState.x, true);
                    break;
            }

            // A sqrMagnitude of 10 means within about 3.16 degrees of the target in total; timer
            // is then pushed past 1 so the target is written exactly below.
            if (ParameterToChange == ParamSelector.Rotation && (FinalState - CurrentState).sqrMagnitude <= 10f) // затычка для вертикального переворота shift = {0,-180,0}
            {
                timer = 1.01f;
            }

            if (timer >= 1.0f)
            {
                switch (ParameterToChange)
                {
                    case ParamSelector.Position:
                        gObj.transform.position = FinalState;
                        break;
                    case ParamSelector.Rotation:
                        gObj.transform.eulerAngles = FinalState;
                        break;
                    case ParamSelector.Scale:
                        gObj.transform.localScale = FinalState;
                        break;
                    case ParamSelector.Transparency:
                        EngineObjects.AlphaObj.SetAlpha(gObj, FinalState.x, true);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the live value in the same Vector3 form used by OrigState.
        /// </summary>
        public Vector3 GetState()
        {
            Vector3 state = new Vector3();
            switch (ParameterToChange)
            {
                case ParamSelector.Position:
                    state = gObj.transform.position;
                    break;
                case ParamSelector.Rotation:
                    state = gObj.transform.eulerAngles;
                    break;
                case ParamSelector.Scale:
                    state = gObj.transform.localScale;
                    break;
                case ParamSelector.Transparency:
                    state = Vector3.one * gObj.GetComponent<Renderer>().sharedMaterial.color.a;
                    break;
            }

            return state;
        }

        public void SetState(Vector3 state)
        {
            switch (ParameterToChange)
            {
                case ParamSelector.Position:
                    gObj.transform.position = state;
                    break;
                case ParamSelector.Rotation:
                    gObj.transform.eulerAngles = state;
                    break;
                case ParamSelector.Scale:
                    gObj.transform.localScale = state;
                    break;
                case ParamSelector.Transparency:
                    EngineObjects.AlphaObj.SetAlpha(gObj, state.x, true);
                    break;
            }
        }


    }

    public PingPongObj ppObj;

    /// <summary>
    /// Builds the helper object named after the target and the parameter. ppObj is assigned in time
    /// because Unity calls Start later, not inside AddComponent.
    /// </summary>
    public static void CreatePingPongObject(GameObject _gObj, Vector3 _ShiftLeft, Vector3 _ShiftRight, int _NumOfCycles = 2, float _Interval = 2.0f, PingPongObj.ParamSelector _ParameterToChange = PingPongObj.ParamSelector.Rotation)
    {
        GameObject PingPongObj = new GameObject("PingPong:" + _gObj.name + "_" + _ParameterToChange.ToString());
        PingPongObj.AddComponent<PingPongObject>();

        PingPongObject ppObjScript = PingPongObj.GetComponent<PingPongObject>();
		ppObjScript.ppObj = new PingPongObject.PingPongObj(_gObj, _ShiftLeft, _ShiftRight, _NumOfCycles, _Interval, _ParameterToChange);
		CyclingObjects.Add(ppObjScript);
    }

    void Start()
    {
        StartCoroutine(StartChanging());
    }


    /// <summary>
    /// Each leg sets TimeScale to its own duration, so ChangeState's timer reaches 1 as that leg's
    /// WaitForSeconds ends.
    /// </summary>
    IEnumerator StartChanging()
    {
        // Movement to the left
        float PartialInterval = ppObj.SwingInterval / 2.0f;

        ppObj.CurrentState = ppObj.OrigState;
        ppObj.TimeScale = PartialInterval;
        // ShiftLeft is used as the target value itself, not as an offset from OrigState;
        // ShiftRight is used the same way below.
        ppObj.FinalState = ppObj.ShiftLeft;
        ppObj.shift = ppObj.FinalState - ppObj.OrigState;


        yield return new WaitForSeconds(PartialInterval);

        // Swings
        PartialInterval = ppObj.SwingInterval;
        ppObj.TimeScale = PartialInterval;
        // timer is reset for the first swing; the opening half leg relies on timer starting at its
        // default of 0.
        ppObj.timer = 0.0f;

        // NumOfSwings of 0 or less (NumOfCycles 0 or negative) swings between ShiftRight and
        // ShiftLeft forever; the coroutine never reaches the cleanup below, so the helper remains
        // until destroyed elsewhere.
        if (ppObj.NumOfSwings <= 0)
        {
			int CycleNum = 0;

			for (;;)
            {
                // Each leg starts from the previous target rather than the live value, so legs
                // chain exactly even if the last step overshot.
                ppObj.StartState = ppObj.FinalState;
                ppObj.CurrentState = ppObj.StartState;

                if (CycleNum == 0)
                {
                    ppObj.FinalState = ppObj.ShiftRight;
                }
                else
                {
                    ppObj.FinalState = ppObj.ShiftLeft;
                }

                ppObj.shift = ppObj.FinalState - ppObj.StartState;
                ppObj.timer = 0;

                yield return new WaitForSeconds(ppObj.SwingInterval);

                CycleNum = (CycleNum + 1) % 2;
			}
        }

        for (int iSwing = 0; iSwing < ppObj.NumOfSwings; iSwing++)
        {
            ppObj.StartState = ppObj.FinalState;
            ppObj.CurrentState = ppObj.StartState;

            // Even swings go to ShiftRight and odd ones to ShiftLeft; since NumOfSwings is odd for
            // positive cycles, the last swing ends at ShiftRight before the half leg home.
            if (iSwing % 2 == 0)
            {
                ppObj.FinalState = ppObj.ShiftRight;
            }
            else
            {
                ppObj.FinalState = ppObj.ShiftLeft;
            }

            ppObj.shift = ppObj.FinalState - ppObj.StartState;
            ppObj.timer = 0;

            yield return new WaitForSeconds(ppObj.SwingInterval);
        }

        // Movement to the original state
        ppObj.StartState = ppObj.FinalState;
        ppObj.CurrentState = ppObj.StartState;

        ppObj.FinalState = ppObj.OrigState;

        ppObj.shift = ppObj.FinalState - ppObj.StartState;
        ppObj.timer = 0f;

        PartialInterval = ppObj.SwingInterval / 2.0f;
        ppObj.TimeScale = PartialInterval;

        yield return new WaitForSeconds(PartialInterval);

        // Writes OrigState exactly in case the last half leg stopped short of it.
        ppObj.SetState(ppObj.OrigState);

        PingPongObject wpObj = gameObject.GetComponent<PingPongObject>();
        if (wpObj != null)
        {
            int idx = CyclingObjects.IndexOf(wpObj);
            CyclingObjects.RemoveAt(idx);

            // Destroys only the helper object, not the animated target.
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// Empties the registry without stopping running coroutines or destroying helpers.
    /// </summary>
    public static void ClearList()
    {
        if (CyclingObjects != null)
        {
            CyclingObjects.Clear();
        }
    }
}
