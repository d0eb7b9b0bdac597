/*
 * Static helpers around Unity cameras and the screen: a cached camera with setters, a linear
 * orthographic-size animation, screen-ratio device classification with the visible world
 * rectangle, and the object currently being dragged. CameraPanObj instances add themselves to a
 * shared list on construction and remove themselves once their interval has passed, so Pan needs
 * calling each frame for each listed instance. DraggedObj ties a GameObject to its
 * GeneralGameObject entry and to zStackManager, and keeps the active drag in a static field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EngineObjects
{
    public class CameraObj
    {
        public static Camera camera;
        public CameraObj()
        {

        }
        /// <summary>
        /// camera stays null until this runs, and SetSize and SetPos depend on it.
        /// </summary>
        public static void SetCamera()
        {
            camera = Camera.main;

        }
        public static void SetSize(float OrtographicSize)
        {
            camera.orthographicSize = OrtographicSize;
        }
        public static void SetPos(Vector3 pos)
        {
            camera.transform.position = pos;
        }
    }
    public class CameraPanObj
    {
        public static List<CameraPanObj> PanningCameras = new List<CameraPanObj>();
        public float FinalSize;
        Camera camera;
        float timer;
        float TimeScale;
        float OrigSize;
        float SizeDiff;
        /// <summary>
        /// The start size is captured now, and Interval is the duration in the units of
        /// CommonVariables.TimeDelta.
        /// </summary>
        public CameraPanObj(Camera cam, float _FinalSize, float Interval = 1)
        {
            camera = cam;
            timer = 0;
            TimeScale = Interval;
            FinalSize = _FinalSize;
            OrigSize = camera.orthographicSize;
            SizeDiff = FinalSize - OrigSize;
            PanningCameras.Add(this);
        }
        public static void SetCameraPanning(float _FinalSize, Camera cam = null, float Interval = 1)
        {
            if (cam == null) cam = Camera.main;
            new CameraPanObj(cam, _FinalSize, Interval);
        }
        /// <summary>
        /// Progress is elapsed time divided by Interval, e.g. Interval 2 and a 0.5 delta add 0.25
        /// and move the size a quarter of the way. At 1 or more the size snaps to FinalSize and the
        /// instance removes itself from PanningCameras, so a loop calling Pan over that list must
        /// allow for removal. An Interval of 0 finishes on the first call.
        /// </summary>
        public void Pan()
        {
            float dt = CommonVariables.TimeDelta / TimeScale;
            timer += dt;
            if (timer >= 1)
            {
                camera.orthographicSize = FinalSize;
                int RemoveIdx = PanningCameras.IndexOf(this);
                Debug.Log("Pan: remove at ".AddTime() + RemoveIdx);
                PanningCameras.RemoveAt(RemoveIdx);
            }
            else camera.orthographicSize = OrigSize + timer * SizeDiff;

        }
    }
  
    public class DeviceObj
    {
        public static float ScreenRatio = 0;
        
        public enum ScreenType { iPad, iPod4, iPod5, Android, Unknown };
        public static ScreenType DeviceScreen;
        public static bool bLowLevelDevice;
        public static Rect WorldScreenRect;
        public DeviceObj()
        {

        }
        /// <summary>
        /// Classifies by height/width: 0.73–0.8 is iPad (768/1024 = 0.75), 0.61 to below 0.73 is
        /// iPod4 (640/960 = 0.667), and 0.5 to below 0.61 is iPod5 (640/1136 = 0.563). Anything
        /// else, portrait ratios above 1 included, is Unknown, and Android is never chosen here.
        /// The bounds computation needs Camera.main.
        /// </summary>
        public static void Initialize()
        {
            Application.targetFrameRate = 60;
            ScreenRatio = (float)Screen.height / (float)Screen.width;
            if (ScreenRatio >= 0.73f && ScreenRatio <= 0.8f) DeviceScreen = ScreenType.iPad;
            else if (ScreenRatio >= 0.61f && ScreenRatio < 0.73f) DeviceScreen = ScreenType.iPod4;
            else if (ScreenRatio >= 0.50f && ScreenRatio < 0.61f) DeviceScreen = ScreenType.iPod5;
            else DeviceScreen = ScreenType.Unknown;

            bLowLevelDevice = false;
            CalculateScreenWorldBounds();
        }
        public static void CalculateScreenWorldBounds()
        {
            Vector3 LeftBottomScr = Camera.main.ViewportToWorldPoint(Vector3.zero);
            Vector3 RightTopScr = Camera.main.ViewportToWorldPoint(new Vector3(1,1,0));
            WorldScreenRect = CreateRect(LeftBottomScr, RightTopScr);
        }
        /// <summary>
        /// width and height are set before center, and Rect's center setter places x and y using
        /// the current size, so the result spans LeftBottom to RightTop. Reordering these
        /// assignments would misplace the rectangle.
        /// </summary>
        public static Rect CreateRect(Vector3 LeftBottom, Vector3 RightTop)
        {
            Vector3 Shift = RightTop - LeftBottom;
            Rect result = new Rect () 
            {
                width = Shift.x,
                height = Shift.y,
                center = new Vector2(LeftBottom.x + Shift.x / 2f, RightTop.y - Shift.y / 2f)
            };
            return result;
        }

    }
    
    public class DraggedObj
    {
        public GeneralGameObject MasterObj;
        public GameObject gObj;
        public Vector3 Position_start = Vector3.zero, Position_current = Vector3.zero, MouseShift;
        public Vector3 AdditionalShift;
        public bool bLocked = false;
        public static DraggedObj CurrentDraggedObj = null;
        /// <summary>
        /// gObj must already be in GeneralObjectsList, since the indexer throws otherwise.
        /// MouseShift keeps the grab offset in x and y only. The object is removed from the z stack
        /// and, by default, added back through PutTo_zStack.
        /// </summary>
        public DraggedObj(GameObject _gObj, bool bPutToZstack = true)
        {
            gObj = _gObj;
            Position_start = gObj.transform.position;
            MasterObj = GeneralGameObject.GeneralObjectsList[gObj];
            MouseShift = gObj.transform.position - EngineScript.MouseWorldCoords;
            MouseShift.z = 0;
            AdditionalShift = Vector3.zero;
            zStackManager.RemoveFrom_zStack(MasterObj);
            if (bPutToZstack)
                zStackManager.PutTo_zStack(MasterObj);
        }
        
        /// <summary>
        /// Requires CurrentDraggedObj to be set. Z is read before RemoveFrom_zStack and written
        /// back after it, so the object keeps its depth whatever that call changes.
        /// </summary>
        public static void Delete()
        {
            Messenger.Broadcast<ButtonObjParams>("DraggedObjReleased", CurrentDraggedObj.MasterObj.btnObj);
            float Z = CurrentDraggedObj.MasterObj.gObj.transform.position.z;
            zStackManager.RemoveFrom_zStack(CurrentDraggedObj.MasterObj);
            Vector3 Pos = CurrentDraggedObj.MasterObj.gObj.transform.position;
            Pos.z = Z;
            CurrentDraggedObj.MasterObj.gObj.transform.position = Pos;
            CurrentDraggedObj = null;
            
        }
        public static void Lock()
        {
            if (CurrentDraggedObj != null)
                CurrentDraggedObj.bLocked = true;
        }
        public static void Unlock()
        {
            if (CurrentDraggedObj != null)
                CurrentDraggedObj.bLocked = false;
        }
    }
}
