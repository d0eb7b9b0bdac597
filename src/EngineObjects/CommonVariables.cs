/*
 * Holds a shared frame-time field and fixed layer and z-step constants.
 */
using UnityEngine;

namespace EngineObjects {
	public class CommonVariables {
		
		public static float TimeDelta =0;
		public const float InfoObjects_zStep =5;
		public const float ServiceButtonsLayer =5;
		public const float InfoObjectsFirstLayer =10;
	}
}
