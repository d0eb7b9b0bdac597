/*
 * Provides Unity helpers for scene transitions, sliders, sound and depth ordering. SceneMoverObj
 * captures the main camera into a textured quad placed one screen away. SliderObj maps a pointer's
 * position along a base object to a value, with a static name lookup fed by a
 * "ButtonClicked_Slider" message. SoundObject plays clips on child objects of the main camera and
 * steps volume fades each frame through the shared SoundFaders list. zStackManager pushes the
 * camera back past the scene's depth range and hands out fixed z slots in stack order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using EngineObjects;


 	public class SceneMoverObj : MonoBehaviour
	{
	 	public enum MovingDirection { Up, Down, Left, Right, None }
	 	public static GameObject ScreenShotObj;
	 	RenderTexture rt, rt_1;
	 	Vector3 CameraPos;
	 	public bool bScreenshotTaken;
	 	public MovingDirection MovingDir = MovingDirection.Left;
	 	
	 	/// <summary>
	 	/// Only one mover exists at a time: while ScreenShotObj is set, later calls return it
	 	/// unchanged and ignore the requested direction. The capture itself is deferred to the new
	 	/// object's first LateUpdate.
	 	/// </summary>
	 	public static GameObject CreateSceneMoverObj(MovingDirection _MovingDir = MovingDirection.Left)
	 	{
			if (ScreenShotObj != null) return(ScreenShotObj);
	 		
	 		ButtonsGroup.LockAllGroups();
	 		
	 		/////////////////////////////////////////////
	 		GameObject Tmp = new GameObject("SceneMover");
	 		SceneMoverObj smo = Tmp.AddComponent<SceneMoverObj>();
	 		smo.bScreenshotTaken = false;
	 		smo.MovingDir = _MovingDir;
			smo.bTakeScreenShot = true;
	 		
	 		/////////////////////////////////////////////
			ScreenShotObj = Tmp;
	 		return(Tmp);
	 	}
	 	bool bScriptStarted;
	 	bool bTakeScreenShot;
	 	bool __isRelease;

	 	/// <summary>
	 	/// Clearing ScreenShotObj lets CreateSceneMoverObj build a new mover, and setting
	 	/// __isRelease turns any later Activate call into a no-op.
	 	/// </summary>
	 	void OnDestroy()
	 	{
	 		__isRelease = true;
			//----------------------
	 		ScreenShotObj = null;
			//----------------------
	 		rt.Release();
	 		Destroy(rt);
	 		rt = null;
			CutPartOfImage.ReleaseRenderTextures();
	 	}
	 	
	 	/// <summary>
	 	/// CameraPos is assigned only by the capture in LateUpdate, so before bScreenshotTaken is
	 	/// true this moves the camera to the zero vector. The quad stays hidden until this call
	 	/// enables its renderer.
	 	/// </summary>
	 	public void Activate()
	 	{
	 		if (__isRelease) return;
	 		Camera.main.transform.position = CameraPos;
	 		if (gameObject != null)
	 		{
		 		Renderer rend = gameObject.GetComponent<Renderer>();
		 		if (rend != null)
		 		{
					rend.enabled = true;
		 		}
		 	}
	 	}
		
		
	 	void LateUpdate()
	 	{
    		// Runs once: bTakeScreenShot is cleared on entry, so later frames skip the capture.
    		if (!bScriptStarted && bTakeScreenShot)
    		{
				bTakeScreenShot = false;
			
			
    			int W = Screen.width;
    			int H = Screen.height;
	 			// Width is fixed at 2048 and height follows the screen aspect; a 1920x1080 screen
	 			// gives 2048 * 1080 / 1920 = 1152.
	 			rt = CutPartOfImage.MakeRenderTex(2048, (int)(2048f * H / W));

		 		Camera cam = Camera.main;
		 		cam.targetTexture = rt;
		 		cam.Render();
		 		// The target texture and active render texture are reset straight after the single
		 		// Render so normal drawing to the screen resumes.
		 		cam.targetTexture = null;
		 		RenderTexture.active = null;
		 		gameObject.AddComponent<MeshFilter>();
		 		MeshFilter mf = gameObject.GetComponent<MeshFilter>();
		 		// The quad is sized to the whole visible world rectangle, so the captured image
		 		// fills it edge to edge.
		 		Mesh m = IM_MeshUtils.CreateRectMesh(DeviceObj.WorldScreenRect.width, DeviceObj.WorldScreenRect.height, 1);
		 		mf.sharedMesh = m;
		 		mf.sharedMesh.name = gameObject.name;

		 		Shader sdr = Shader.Find("Custom/Texture Only");
		 		Material mat = new Material(sdr);
		 		mat.mainTexture = rt;

		 		gameObject.AddComponent<MeshRenderer>();
		 		gameObject.GetComponent<Renderer>().material = mat;
		 		// The quad starts hidden; Activate shows it after moving the camera.
		 		gameObject.GetComponent<Renderer>().enabled = false;
				
				Vector3 campos = Camera.main.transform.position;
		 		// Each case sets an absolute coordinate rather than adding an offset, so with a
		 		// screen 10 world units wide Left puts x at -10 whatever the camera's x was. None
		 		// leaves the camera position unchanged.
		 		switch(MovingDir)
					{
						case MovingDirection.Left:
							campos.x = -DeviceObj.WorldScreenRect.width;
							break;
						case MovingDirection.Right:
							campos.x = DeviceObj.WorldScreenRect.width;
							break;
						case MovingDirection.Down:
							campos.y = DeviceObj.WorldScreenRect.height;
							break;
						case MovingDirection.Up:
							campos.y = -DeviceObj.WorldScreenRect.height;
							break;
					}
				CameraPos = campos;
				// The quad sits 5 units further along z than the stored camera position, so the
				// camera looks at it after Activate.
				campos.z += 5;
				gameObject.transform.position = campos;
				
				bScreenshotTaken = true;
	 		}
	 	}
	 	
	 	
	}
	
	public class SliderObj // Container Class
	{
		public enum SliderOrientation {Vertical, Horizontal}
		public SliderOrientation Orientation;
		
		public string name;
		public EngineObjects.ButtonObjParams SliderPointer;
		public EngineObjects.ButtonObjParams SliderBase;
		public float Value = 1;
		public float MinValue;
		public float MaxValue = 1;
		public float Interval = 1;
		
		public enum SoundSlider_Type {SoundVolume_Sounds, SoundVolume_Text, SoundVolume_Music}
		
		Color Color_Min = Color.gray;
		Color Color_Max = Color.white;
		
		/// <summary>
		/// With the base's left edge at -2 and a pointer half-width of 0.25, the pointer's centre
		/// can travel from -1.75 upward.
		/// </summary>
		float BaseReference_X; // We'll use left and down borders to get a proper coord for the pointer when transforming its value; so we don't need a special "Value to pixel" converter; it's autoadjusting and takes any coother
		float BaseReference_Y;
		
		float MaxX;
		float MaxY;
		float MinX;
		float MinY;
		
		float Band_X;
		float Band_Y;
		float Band;
		
		Vector3 PointerPosition;
		
		GameObject Symbol;
		
		public SliderObj(EngineObjects.ButtonObjParams _SliderPointer, EngineObjects.ButtonObjParams _SliderBase, SliderOrientation _Orientation = SliderOrientation.Horizontal, float _Value = 1, float _MinValue = 0, float _MaxValue = 1,
		 GameObject _Symbol = null, Color _Color_Min = default(Color), Color _Color_Max = default(Color))
		{
			// The message listener is shared by every slider, so it is added only once until
			// DestroySliders resets the flag.
			if (!bInitialized)
			{
				bInitialized = true;
				
				Messenger.AddListener<EngineObjects.ButtonObjParams>("ButtonClicked_Slider", SetSliderValue);
			}
			
			Orientation = _Orientation;
			SliderPointer = _SliderPointer;
			Pointer_OrigX = SliderPointer.gObj.transform.position.x;
			Pointer_OrigY = SliderPointer.gObj.transform.position.y;
			Pointer_OrigZ = SliderPointer.gObj.transform.position.z;

			// A colour equal to default(Color), transparent black, cannot be passed on purpose; it
			// keeps the gray or white default.
			if (_Color_Min != default(Color)) Color_Min = _Color_Min;
			if (_Color_Max != default(Color)) Color_Max = _Color_Max;
			Symbol = _Symbol;

			SliderBase = _SliderBase;
			Value = _Value;
			MinValue = _MinValue;
			MaxValue = _MaxValue;
			Interval = MaxValue - MinValue;
			name = SliderPointer.gObj.name;
			
			// Travel limits keep the whole pointer inside the base: the pointer's half-extent is
			// added at the low end and subtracted at the high end. Without a base renderer, the
			// base's ButtonRect supplies the edges instead.
			if (SliderBase.gObj.GetComponent<Renderer>() != null)
			{
				BaseReference_X = SliderBase.gObj.GetComponent<Renderer>().bounds.min.x + SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.x;
				BaseReference_Y = SliderBase.gObj.GetComponent<Renderer>().bounds.min.y + SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.y;
				
				MaxX = SliderBase.gObj.GetComponent<Renderer>().bounds.max.x - SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.x;
				MaxY = SliderBase.gObj.GetComponent<Renderer>().bounds.max.y - SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.y;
				
				MinX = SliderBase.gObj.GetComponent<Renderer>().bounds.min.x + SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.x;
				MinY = SliderBase.gObj.GetComponent<Renderer>().bounds.min.y + SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.y;
			}
			else
			{
				BaseReference_X = SliderBase.ButtonRect.xMin + SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.x;
				BaseReference_Y = SliderBase.ButtonRect.yMin + SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.y;
				
				MaxX = SliderBase.ButtonRect.xMax - SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.x;
				MaxY = SliderBase.ButtonRect.yMax - SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.y;
				
				MinX = SliderBase.ButtonRect.xMin + SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.x;
				MinY = SliderBase.ButtonRect.yMin + SliderPointer.gObj.GetComponent<Renderer>().bounds.extents.y;
			}
				
			// Example: base x from -2 to 2 and pointer extents.x 0.25 give MinX -1.75, MaxX 1.75
			// and Band_X 3.5.
			Band_X = MaxX - BaseReference_X;
			Band_Y = MaxY - BaseReference_Y;
			
			if (Orientation == SliderOrientation.Horizontal) Band = Band_X;
			else Band = Band_Y;
			// The slider is found under both the pointer's and the base's object name; if a name
			// is already registered, the earlier slider keeps it.
			if (!Sliders.ContainsKey(name)) Sliders.Add(name, this);
			if (!Sliders.ContainsKey(SliderBase.gObj.name)) Sliders.Add(SliderBase.gObj.name, this);
			// The pointer is first placed from the requested value, then Value is read back from
			// that position, so the two agree from the start.
			SetPointerPosition();
			SetValue();
		}
		
		static bool bInitialized = false;
		
		public static Dictionary <string, SliderObj> Sliders = new Dictionary<string, SliderObj>();
		
		public static void CreateNewSlider(EngineObjects.ButtonObjParams _SliderPointer, EngineObjects.ButtonObjParams _SliderBase,
		                                 SliderOrientation _Orientation = SliderOrientation.Horizontal, float _Value = 1, float _MinValue = 0, float _MaxValue = 1, GameObject _Symbol = null,
										 Color _Color_Min = default(Color), Color _Color_Max = default(Color))
		{
			SliderObj tmpSObj = new SliderObj(_SliderPointer, _SliderBase, _Orientation, _Value, _MinValue, _MaxValue,  _Symbol, _Color_Min, _Color_Max);
		}
		
		float Pointer_OrigX;
		float Pointer_OrigY;
		float Pointer_OrigZ;
		
		/// <summary>
		/// Value is computed from the clamped target straight away, not from where the pointer
		/// currently is.
		/// </summary>
		public void PointerJump()
		{
			Vector3 MouseWorldPos = CorrectCoords(EngineScript.MouseWorldCoords);
			MovingObj.CreateMovingObject(SliderPointer.gObj, MouseWorldPos, false, true, 0.3f, false);
			SetValue(MouseWorldPos);
		}
		
		/// <summary>
		/// A position of exactly Vector3.zero cannot be told apart from no argument and falls back
		/// to the pointer's own position.
		/// </summary>
		void SetValue(Vector3 pos = default(Vector3))
		{
			Vector3 CurrentPos = SliderPointer.gObj.transform.position;
			if (pos != default(Vector3)) CurrentPos = pos;
			
			// Example: Band_X 3.5, BaseReference_X -1.75, range 0 to 1 and pointer at x = 0 give
			// (1.75 / 3.5) * 1 + 0 = 0.5.
			if (Orientation == SliderOrientation.Horizontal) Value = ((CurrentPos.x - BaseReference_X)/Band_X)*Interval + MinValue;
			if (Orientation == SliderOrientation.Vertical) Value = ((CurrentPos.y - BaseReference_Y)/Band_Y)*Interval + MinValue;
			
			if (Symbol != null)
			{
				// Linear blend by the value's fraction of the range: at 0.5 on a 0 to 1 slider,
				// gray to white gives a mid colour. This writes sharedMaterial, so every renderer
				// sharing that material changes.
				Color LerpedColor = Color_Min + (Color_Max - Color_Min)*(Value - MinValue)/Interval;
				Symbol.GetComponent<Renderer>().sharedMaterial.color = LerpedColor;
			}
		}
		
		/// <summary>
		/// Inverse of SetValue: moves only the axis of the slider's orientation and leaves the
		/// other coordinates as they are.
		/// </summary>
		void SetPointerPosition()
		{
			Vector3 NewPos = SliderPointer.gObj.transform.position;
			if (Orientation == SliderOrientation.Horizontal) NewPos.x = (Band_X*(Value - MinValue))/Interval + BaseReference_X;
			if (Orientation == SliderOrientation.Vertical) NewPos.y = (Band_Y*(Value - MinValue))/Interval + BaseReference_Y;
			SliderPointer.gObj.transform.position = NewPos;
		}
		
		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException if the clicked object's name was
		/// never registered. Clicks on anything but a SliderBase button are looked up but otherwise
		/// ignored.
		/// </summary>
		public static void SetSliderValue(EngineObjects.ButtonObjParams SliderButton)
		{
			SliderObj sObj = Sliders[SliderButton.gObj.name];
			if (SliderButton.ButtonGroupType == EngineObjects.ButtonGroupType.SliderBase) sObj.PointerJump();
		}
		
		/// <summary>
		/// Clamps the slider's axis to the travel range and pins the other axes to the pointer's
		/// starting coordinates. The SetValue call here reads the pointer's present transform
		/// position, not newCoords.
		/// </summary>
		public Vector3 CorrectCoords(Vector3 Coords)
		{
			Vector3 newCoords = Coords;
			
			if (Orientation == SliderOrientation.Horizontal)
			{
				if (newCoords.x > MaxX) newCoords.x = MaxX;
				if (newCoords.x < MinX) newCoords.x = MinX;
				newCoords.y = Pointer_OrigY;
			}
			if (Orientation == SliderOrientation.Vertical)
			{
				if (newCoords.y > MaxY) newCoords.y = MaxY;
				if (newCoords.y < MinY) newCoords.y = MinY;
				newCoords.x = Pointer_OrigX;
			}
			newCoords.z = Pointer_OrigZ;
			
			SetValue();
			return(newCoords);
		}
		
		/// <summary>
		/// Unregisters the shared listener and empties the lookup; the flag reset makes the next
		/// constructed slider register the listener again.
		/// </summary>
		public static void DestroySliders()
		{
			Messenger.RemoveListener<EngineObjects.ButtonObjParams>("ButtonClicked_Slider", SetSliderValue);
			Sliders.Clear();
			bInitialized = false;
		}
	}
	
	public class SliderSettings : MonoBehaviour
	{
		public SliderObj.SliderOrientation Slider_Orientation;
		
		public float DefaultValue = 1;
		public float MinValue;
		public float MaxValue = 1;
	
		
		public SliderObj.SoundSlider_Type SoundSlider_Type = SliderObj.SoundSlider_Type.SoundVolume_Music;
		
		public Color Color_Min = Color.gray;
		public Color Color_Max = Color.white;
		
		public GameObject SliderSymbol;
	}
	
public class SoundObject : MonoBehaviour
{
	public class SoundObj
	{
		public float FinalVol = 1;
		public float StartVol;
		public float CurrentVol;
		
		public float TimeScale = 1;
		public float SoundDelta = 1;
		public float timer;
		public bool bActive;
		public AudioSource source;
		public bool bDestroyWhenFinish;
		public SoundInfo SndInfo;
		
		public SoundObj()
		{
			
		}
		
		/// <summary>
		/// A non-positive _TimeScale sets the target volume at once and returns without joining
		/// SoundFaders, leaving the other fields at their defaults.
		/// </summary>
		public SoundObj(SoundInfo _SndInfo, float _FinalVol, float _TimeScale, bool bChangeStartVol = false, float _StartVol = -1f, bool _bDestroyWhenFinish = false)
		{
			if (_TimeScale <= 0)
				{
					_SndInfo.source.volume = _FinalVol;
					return;
				}
			SndInfo = _SndInfo;
			bDestroyWhenFinish = _bDestroyWhenFinish;
			
			FinalVol = _FinalVol;
			source = SndInfo.source;

			// With bChangeStartVol the source jumps to _StartVol before the fade; otherwise the
			// fade starts from the source's current volume.
			if (_StartVol >= 0)
			{
				if (bChangeStartVol)
				{
					source.volume = _StartVol;
					StartVol = _StartVol;
				}
				else StartVol = source.volume;
			}
			else StartVol = source.volume;
			CurrentVol = source.volume;
			TimeScale = _TimeScale;
			
			// CurrentVol was just read from the source, so the delta is measured from the volume
			// the source actually has.
			SoundDelta = FinalVol - CurrentVol;
			timer = 0;
			
			SoundFaders.Add(this);
		}
		
	};
	
	
	
	public class SoundInfo
	{
		public AudioClip clip;
		public AudioSource source;
		public GameObject gObj;
	};
	
	public static List<SoundObj> SoundFaders = new List<SoundObj>();
	
	public static float SoundVolume_Sounds = 1;
	public static float SoundVolume_Text = 1;
	public static float SoundVolume_Music = 1;
	
	static void CreateSoundObject(string SoundName)
	{
		SoundObj sfrs = new SoundObj();
	}
	
	

	public static void SetGlobalVolume(float Vol)
	{
		AudioListener.volume = Vol;
	}
	
	/// <summary>
	/// FadeSound passes the source's own volume as the start, so fades always begin from the
	/// current level.
	/// </summary>
	public static void FadeSound(SoundInfo _SndInfo, float FinalVol, float Interval)
	{
		if (_SndInfo == null) return;
		if (_SndInfo.source == null) return;

		if (Interval <= 0)
			{
				_SndInfo.source.volume = FinalVol;
				return;
			}
		SoundObj sfrs = new SoundObj(_SndInfo, FinalVol, Interval, false, _SndInfo.source.volume, false);
	}
	
	/// <summary>
	/// Resets the global listener volume that SetGlobalVolume may have changed.
	/// </summary>
	void OnDestroy ()
	{
		AudioListener.volume = 1;
	}
	
	void Update ()
	{
		// Iterates backwards so RemoveAt does not skip the entry after a removed one.
		for (int i = SoundFaders.Count-1; i >= 0; i--)
		{
			SoundObj sfrs = SoundFaders[i];
			
			//cut offs
			if (sfrs.source == null)
			{SoundFaders.RemoveAt(i); continue;}
			
			// Dividing by TimeScale makes timer reach 1 after TimeScale units of time. Example:
			// start 0.2, final 1.0, TimeScale 2 gives 0.6 halfway, with timer at 0.5.
			float timeDelta = CommonVariables.TimeDelta / sfrs.TimeScale;
			sfrs.timer += timeDelta;
			sfrs.CurrentVol = sfrs.StartVol + sfrs.timer * sfrs.SoundDelta;
			// The fade also ends early if the interpolated volume leaves 0 to 1; either way the
			// source is snapped to FinalVol before removal.
			if (sfrs.timer < 1 && sfrs.CurrentVol >=0 && sfrs.CurrentVol <=1)
			sfrs.source.volume = sfrs.CurrentVol;
				else
					{
					sfrs.source.volume = sfrs.FinalVol;
					sfrs.bActive = false;
					SoundFaders.RemoveAt(i);
					if (sfrs.bDestroyWhenFinish)
					{
						GameObject.Destroy(sfrs.SndInfo.gObj);
					}
					}
			
		}
	}
	
	/// <summary>
	/// Destroys every camera child whose name matches the clip, so all playing copies of that clip
	/// stop, not one instance. Their faders are dropped on the next Update because their sources
	/// then compare null.
	/// </summary>
	public static void AbortSound (SoundInfo SndInfo)
	{
	
		foreach (Transform sg in Camera.main.transform) 
			{
				string owname = sg.name;
				if (owname == "Audio:"+SndInfo.clip.name)
					{
						Destroy(sg.gameObject);
					}
			}
	}
	
	/// <summary>
	/// Audio objects are named "Audio:" plus the clip name, so the name match removes the first
	/// fader found for any copy of the same clip. Only the given object is destroyed.
	/// </summary>
	public static void StopSound (SoundInfo SndInfo)
	{
		for (int i = SoundFaders.Count-1; i >= 0; i--) 
		{
			SoundObj sfrs = SoundFaders[i];
			
			if (sfrs.SndInfo.gObj != null && SndInfo.gObj != null && sfrs.SndInfo.gObj.name == SndInfo.gObj.name)
				{
					SoundFaders.RemoveAt(i);
					break;
				}
				
		}
		Destroy(SndInfo.gObj);
	}
	
	public static bool bSoundExists(string audio_path)
	{
		AudioClip clip = Resources.Load("Sounds/" + audio_path) as AudioClip;
		return clip != null;
	}
	
	/// <summary>
	/// Returns the loaded clip, which may be null, whether or not playback actually started.
	/// </summary>
	public static AudioClip PlaySound(string audio_path, float volume = 1.0f, float speed = 1.0f,
										bool speed_is_time = false, bool loop = false)
	{
		if (volume <= 0) return null;
		AudioClip clip = Resources.Load("Sounds/" + audio_path) as AudioClip;

		PlaySound(clip, volume, speed, speed_is_time, loop);
		return clip;
	}
	
	/// <summary>
	/// A null return means a non-positive volume; info.source can still be null if the clip failed
	/// to load or there is no main camera.
	/// </summary>
	public static SoundInfo PlaySound_ReturnInfo(string audio_path, float volume = 1.0f, float speed = 1.0f,
												bool speed_is_time = false, bool loop = false)
	{
		SoundInfo info = new SoundInfo();
		if (volume <= 0)
			{
				return null;
			}
		AudioClip clip = Resources.Load("Sounds/" + audio_path) as AudioClip;
		info.clip = clip;
		info.source = PlaySound(clip, volume, speed, speed_is_time, loop, info);
		
		return(info);
	}
	
	/// <summary>
	/// The audio object is parented to the main camera, and its "Audio:" name prefix is what
	/// AbortSound and StopSound match on.
	/// </summary>
	public static AudioSource PlaySound(AudioClip audio_clip, float volume = 1.0f, float speed = 1.0f,
										bool speed_is_time = false, bool loop = false, SoundInfo Info = null)
	{
		if (volume <= 0)
			{
				return null;
			}
		if (audio_clip == null)
		{
			return null;
		}
		
		Camera GameCamera = Camera.main;

		if (GameCamera == null)
		{
			return null;
		}
		GameObject mAudioObject = new GameObject("Audio:" + audio_clip.name);
		if (Info != null) Info.gObj = mAudioObject;
		
		IM_ObjectUtils.ResetToParent(mAudioObject.transform, GameCamera.transform);

		AudioSource mSource = mAudioObject.AddComponent<AudioSource>();
		mSource.clip = audio_clip;
		mSource.volume = volume;

		float real_time = audio_clip.length / speed;

		// With speed_is_time, the speed argument is the wanted duration: a 6 second clip asked to
		// last 3 gives real_time 2, so pitch becomes 2 and lifetime 3.
		if (speed_is_time)
		{
			float tmp_val = speed;
			speed = real_time;
			real_time = tmp_val;
		}
		
		mSource.loop = loop;
		mSource.pitch = speed;
		// Non-looping sounds clean themselves up half a second after their expected end; looping
		// ones live until destroyed elsewhere.
		if (!loop)
			Destroy(mAudioObject, real_time + 0.5f);

		mSource.Play();
		return mSource;
	}
}
namespace EngineObjects
{
	public static class zStackManager
	{
		[Serializable]
		class zStackObject
		{
			public float zPos;
			public GeneralGameObject GGO;
		}
		
		static Camera MainCam;
		
		static zStackObject[] zStack;
		static int zStackPointer;
		
		public static float MinZ;
		public static float MaxZ;
		public static float OrigDepth;
		
		public static int zStackLength = 20;
		public static float zStackStep = 25;
		
		public static float Min_zStack;
		
		public static int HeapCapacity = 20;
		public static float Heap_zStep = 5;
		public static float Camera_z;
		public static float CameraDepth;
		
		public static float Interface_z;
		
		public static int MaxNumOfInfoObjects = 10;
		
		public static float Min_zHeap;
		
		public static float Min_zInfo;
		
		/// <summary>
		/// Scans the "MainSceneObject" hierarchy for its z extent. The Min_zHeap set here is
		/// overwritten by Set_zStack.
		/// </summary>
		static void GetMinMaxZ()
		{
			MinZ = float.PositiveInfinity;
			MaxZ = float.NegativeInfinity;
			GameObject sceneObj = GameObject.Find("MainSceneObject");
			GetMinMaxObjectZ(sceneObj.transform);
			OrigDepth = MaxZ - MinZ;
			Min_zHeap = MinZ - (Heap_zStep + 20);
		}
		
		static void GetMinMaxObjectZ(Transform Parent)
			{
				float zPos;
				zPos = Parent.transform.position.z;
					if (MinZ > zPos) MinZ = zPos;
					if (MaxZ < zPos) MaxZ = zPos;
				foreach (Transform childT in Parent)
				{
					GetMinMaxObjectZ(childT);
				}
			}

		/// <summary>
		/// Lays out depth bands that step toward negative z from the scene: heap, stack, info,
		/// interface, then the camera. Example with MinZ 0 and the default arguments: Min_zHeap -5,
		/// Min_zStack -15, Min_zInfo -65, Interface_z -120, Camera_z -270.
		/// </summary>
		public static void Set_zStack(int _zStackLength = 1, int _HeapCapacity = 1)
		{
			zStackLength = _zStackLength;
			HeapCapacity = _HeapCapacity;
			zStack = new zStackObject[zStackLength];
			GetMinMaxZ();
			Min_zHeap = MinZ - (Heap_zStep);
			Min_zStack = Min_zHeap - (HeapCapacity + 1)*Heap_zStep;
			Min_zInfo = Min_zStack - (zStackLength + 1)*zStackStep;
			Interface_z = Min_zInfo - Heap_zStep * (MaxNumOfInfoObjects + 1);
			Camera_z = Interface_z - (Heap_zStep*30);

			MainCam = Camera.main;
			
			Vector3 camPos = MainCam.transform.position;
			camPos.z = Camera_z;
			// The far clip plane grows by exactly the distance the camera moved, so content that
			// was visible before stays within range. OrigDepth ends up holding the previous far
			// clip distance, replacing the span GetMinMaxZ stored.
			float deltaZ = Camera.main.transform.position.z - Camera_z;
			Camera.main.transform.position = camPos;
			OrigDepth = MainCam.farClipPlane;
			MainCam.farClipPlane += deltaZ;
			CameraDepth = MainCam.farClipPlane;
			float currZ = Min_zStack;
			for (int i = 0; i < zStackLength; i ++)
			{
				zStack[i] = new zStackObject();
				// Slot zPos falls by zStackStep per index, so later slots lie nearer the camera at
				// the lowest z.
				zStack[i].zPos = Min_zStack - (i * zStackStep);
			}
			zStackPointer = 0;
		}
		
		/// <summary>
		/// Set_zStack must have run first, and at most zStackLength objects can be held at once.
		/// The object moves to its slot's depth and records that slot index.
		/// </summary>
		public static void PutTo_zStack(GeneralGameObject ObjToAdd)
		{
			if (zStackPointer < 0) zStackPointer = 0;
			
			float zValue = zStack[zStackPointer].zPos;

			zStack[zStackPointer].GGO = ObjToAdd;
			
			Vector3 GGO_OldPos = ObjToAdd.gObj.transform.position;
			GGO_OldPos.z = zValue;
		    ObjToAdd.gObj.transform.position = GGO_OldPos;
			
			ObjToAdd.zStackIdx = zStackPointer;
			zStackPointer ++;
		}
		
		/// <summary>
		/// Later entries shift down one slot, taking that slot's depth and index, so the stack
		/// stays contiguous. Example: removing A from A, B, C puts B at slot 0 and C at slot 1. The
		/// removed object keeps its current z, and objects with index -1 are ignored.
		/// </summary>
		public static void RemoveFrom_zStack(GeneralGameObject ObjToRemove)
		{
			if (ObjToRemove.zStackIdx == -1) return;
			int zidx = ObjToRemove.zStackIdx;
			ObjToRemove.zStackIdx = -1;
			
			if (zStack == null) return;
			if (zStack.Length == 0) return;
			
			for(int i = zidx; i < zStackPointer-1; i ++)
			{
				zStack[i].GGO = zStack[i+1].GGO;
				GeneralGameObject GGO = zStack[i].GGO;
				Vector3 GGO_OldPos = GGO.gObj.transform.position;
				GGO_OldPos.z = zStack[i].zPos;
				GGO.gObj.transform.position = GGO_OldPos;
				GGO.zStackIdx = i;
			}
			
			zStackPointer --;
			if (zStackPointer >= 0)
			zStack[zStackPointer].GGO = null;
		}
	}
}
