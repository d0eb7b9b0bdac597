/*
 * Runs damped oscillations of a GameObject's scale, 2D position or z-rotation. Each instance
 * registers itself in one static list and gets a GeneralGameObject wrapper. Bounce, called once
 * per frame, advances every entry's normalized time, applies the value computed on the previous
 * call, and then computes the next one. At normalized time 1 the initial value is restored, and
 * the entry may be removed along with its GeneralGameObject link. Entries whose GameObject has
 * been destroyed are dropped on the next Bounce call.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace EngineObjects
{
    public class BouncingObj
    {
		public enum BounceParam {Scale = 0, Position, Rotation}

		private static List<BouncingObj> BouncingObjects;
		
		

		// fields
		public float BounceTime;
		public float PhaseShift; //shift between scale on x and y axes
		private Vector3 Param_3D;
		private Vector2 Param_2D;
		private float Param_1D;
		public bool bBouncing;
		public bool bDeleteWhenFinish;
		private Vector3 InitialParamValue;
		private Vector3 CurrentParamValue;
		public float Omega; //angular frequency = 2*pi*f, actually it is 1 full cycle per nondimensional time
		public float BounceAmplitude;
		public float BounceDuration;
		public float Decrement; //decrement - damping constant - Lambda in bounce formula Exp(-Lambda*t)
		public GameObject gObj;

		private int ParamDimension = 2;
		private BounceParam BncParam = BounceParam.Scale;
		private Vector3 Compensation; //compensation for Initial Parameter


		// constructor with various parameters (it could be done easier with some variables instead of using PhaseShift/360)
		public BouncingObj(GameObject _gObj, float NumOfBounceCycles, float _BounceAmplitude, float _BounceDuration, float _Decrement, 
					Vector3 _InitialParamValue, //InitialParamValue - Initial parameter of scale?position?Rotation?, that we want to Bounce
					int _ParamDimension = 2, //2 - is 2D, 3 - is 3D
					BounceParam _BncParam = BounceParam.Scale, //Scale, Position, Rotation
					bool _bDeleteWhenFinish = true, float _PhaseShift = 0)
		{
			gObj = _gObj;
			BounceTime = 0.0f;
			// Phase shift is given in degrees and stored in radians, so 90 becomes π/2.
			PhaseShift = Mathf.PI*_PhaseShift/180;
			bBouncing = true;
			// Gives NumOfBounceCycles full sine periods over normalized time 0..1; 2 cycles gives
			// 4π.
			Omega = NumOfBounceCycles * 2*Mathf.PI;
			BounceAmplitude = _BounceAmplitude;
			BounceDuration = _BounceDuration;
			Decrement = _Decrement;
			bDeleteWhenFinish = _bDeleteWhenFinish;

			ParamDimension = _ParamDimension;

			InitialParamValue = _InitialParamValue;
			CurrentParamValue = InitialParamValue;

			// Compensation.x is zeroed and y and z are scaled by the initial value; with a 90°
			// shift, amplitude 0.1 and initial y 2, Compensation.y is -0.2. Bounce reads only the
			// y component.
			Compensation = - Vector3.one * Mathf.Sin(PhaseShift) * BounceAmplitude;
			Compensation.x *= 0;
			Compensation.y *= InitialParamValue.y;
			Compensation.z *= InitialParamValue.z;

			BncParam = _BncParam;

			if (BouncingObjects == null) 
				BouncingObjects = new List<BouncingObj>();

			BouncingObjects.Add (this);


			//This is for deleting in case we don't need bouncing object anymore - e.g. in case we exited the level, or reloaded it
			GeneralGameObject gObject = new GeneralGameObject(this);
		}

    
		// made by analogy to AlphaObj
		public static void Bounce()
		{
			if (BouncingObjects == null)
				return;

			float dt = Time.deltaTime;

			// Iterates backwards so that removing the current entry does not shift entries still
			// to be visited.
			for (int i = BouncingObjects.Count - 1; i >= 0; i--)
			{
				BouncingObj CurBouncingObj = BouncingObjects[i];

				// deleting, when finished (or attached GameObject was deleted)				
				if (CurBouncingObj.gObj == null)
				{
					int index = BouncingObjects.IndexOf(CurBouncingObj);
					BouncingObjects.RemoveAt(index);
					continue;
				}

				if (CurBouncingObj.bBouncing)
				{
					// Maps BounceDuration seconds onto normalized time 1; with a duration of 1.5
					// and a frame of 0.02 s, the step is about 0.0133, so the bounce lasts about
					// 75 frames.
					float dt_Real = dt / CurBouncingObj.BounceDuration;
					CurBouncingObj.BounceTime += dt_Real;
					switch (CurBouncingObj.BncParam)
					{
					case BounceParam.Scale:
						// Scale z is always forced to 1.
						CurBouncingObj.gObj.transform.localScale = new Vector3(CurBouncingObj.CurrentParamValue.x, CurBouncingObj.CurrentParamValue.y, 1);
						break;
					case BounceParam.Position:
						// Adds CurrentParamValue to the position rather than assigning it, and
						// leaves z unchanged.
						CurBouncingObj.gObj.transform.position += new Vector3(CurBouncingObj.CurrentParamValue.x, CurBouncingObj.CurrentParamValue.y, 0);
						break;
					case BounceParam.Rotation:
						// Only the x component drives the z Euler angle.
						CurBouncingObj.gObj.transform.localRotation = Quaternion.Euler (new Vector3(0, 0, CurBouncingObj.CurrentParamValue.x));
						break;
					}


					if (CurBouncingObj.BounceTime >= 1)
					{
						CurBouncingObj.bBouncing = false;
						CurBouncingObj.CurrentParamValue = CurBouncingObj.InitialParamValue;

						switch (CurBouncingObj.BncParam)
						{
						case BounceParam.Scale:
							CurBouncingObj.gObj.transform.localScale = new Vector3(CurBouncingObj.CurrentParamValue.x, CurBouncingObj.CurrentParamValue.y, 1);
							break;
						case BounceParam.Position:
							// Restores an absolute position from InitialParamValue, keeping the
							// current y for 1D bounces and always keeping the current z.
							Vector3 CurPos1 = Vector3.zero;
							CurPos1.x = CurBouncingObj.InitialParamValue.x;
                            // handling 1D and 2D positioning
							if (CurBouncingObj.ParamDimension > 1)
								CurPos1.y = CurBouncingObj.InitialParamValue.y;
							else
								CurPos1.y = CurBouncingObj.gObj.transform.position.y;
							CurPos1.z = CurBouncingObj.gObj.transform.position.z;
							CurBouncingObj.gObj.transform.position = CurPos1;
							break;
						case BounceParam.Rotation:
							CurBouncingObj.gObj.transform.localRotation = Quaternion.Euler (new Vector3(0, 0, CurBouncingObj.CurrentParamValue.x));
							break;
						}
						// deleting
						if (CurBouncingObj.bDeleteWhenFinish)
						{
							int index = BouncingObjects.IndexOf(CurBouncingObj);
							BouncingObjects.RemoveAt(index);

							GameObject tmpGObj = CurBouncingObj.gObj;

							CurBouncingObj = null;

							if (GeneralGameObject.GeneralObjectsList.ContainsKey(tmpGObj))
							{
								GeneralGameObject gObject = GeneralGameObject.GeneralObjectsList[tmpGObj];
								// Clears the GeneralGameObject's reference to this bouncer before
								// CheckAndDelete inspects that record.
								gObject.bncObj = null;
								GeneralGameObject.CheckAndDelete(tmpGObj);
							}
						}
					}
					else
					{
						// Damped sine A·e^(−λt)·sin(ωt). With A 0.1, λ 2.5, ω 4π and t 0.125, this
						// is 0.1·0.732·1 ≈ 0.0732.
						float CurBounceFactor = CurBouncingObj.BounceAmplitude *  Mathf.Exp(-CurBouncingObj.BounceTime * CurBouncingObj.Decrement) * Mathf.Sin(CurBouncingObj.Omega*CurBouncingObj.BounceTime); 
						// + Compensation does not seem to be working as I want it to...
						float CurBounceFactor1 = (CurBouncingObj.BounceAmplitude + CurBouncingObj.Compensation.y) *  Mathf.Exp(-CurBouncingObj.BounceTime * CurBouncingObj.Decrement) * Mathf.Sin(CurBouncingObj.Omega*CurBouncingObj.BounceTime + CurBouncingObj.PhaseShift);


						switch (CurBouncingObj.BncParam)
						{
						case BounceParam.Scale:
							// Scale bounces multiplicatively, so an initial x of 1 becomes about
							// 1.0732 in the example above.
							CurBouncingObj.CurrentParamValue.x = CurBouncingObj.InitialParamValue.x * (1 + CurBounceFactor);
							CurBouncingObj.CurrentParamValue.y = CurBouncingObj.InitialParamValue.y * (1 + CurBounceFactor1);
							break;
						case BounceParam.Position:
							CurBouncingObj.CurrentParamValue.x = CurBouncingObj.InitialParamValue.x + CurBounceFactor;
							// A 1D position bounce leaves y untouched.
							if (CurBouncingObj.ParamDimension > 1)
								CurBouncingObj.CurrentParamValue.y = CurBouncingObj.InitialParamValue.y + CurBounceFactor1;
							break;
						case BounceParam.Rotation:
							// The factor is added to all three components, but only x is read when
							// the rotation is applied.
							CurBouncingObj.CurrentParamValue = CurBouncingObj.InitialParamValue + Vector3.one * CurBounceFactor;
							break;
						}

					}
				}
			}
		}

		/// <summary>
		/// Drops every entry without restoring transforms or updating GeneralGameObject records.
		/// </summary>
		public static void ClearList()
		{
			if (BouncingObjects != null)
				BouncingObjects.Clear();
		}

		// creates standard Bouncing object for BounceType
		public static void CreateStandardBounceObj(GameObject gObj, BounceParam BounceType = BounceParam.Scale)
		{
			Vector3 v = gObj.transform.localScale;
			float t = 0.1f;
			// Rotation uses an amplitude of 15 degrees around zero, so the object always ends at
			// z-rotation 0. Scale uses 0.1 around the current localScale.
			if (BounceType == BounceParam.Rotation)
			{
				t = 15f;
				v = Vector3.zero;
			}

			// Both kinds use 2 cycles over 1.5 s with decrement 2.5 and dimension 3.
			BouncingObj bObj = new BouncingObj(gObj, 2, t, 1.5f, 2.5f, v, 3, BounceType);
		}
    }


}
