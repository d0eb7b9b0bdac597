/*
 * Builds a scene's objects from a text description, then adjusts the camera and object transforms
 * for the current screen. SetSceneSettings drives the sequence. It replaces the MainSceneObject
 * root, and ImportButtons splits the text into lines and hands each line to ParseParam. ParseParam
 * either applies camera values or passes object records to ParseButtonInfo, which creates each
 * GameObject through CreateGameObj and optionally adds button behaviour through SetButtonParams.
 * CreateGameObj records every object and its parent name in two static dictionaries, which
 * SetParents uses to link children and then discards. CorrectObjectsSettings finally applies
 * device-specific camera and per-object overrides from EngineScript settings.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


namespace EngineObjects
{
    public static class ButtonsImportExport
    {
       
        /// <summary>
        /// Separators from coarsest to finest: newline between lines, ClassSeparator and then ':'
        /// between object records, ChildrenSeparator after which the rest of a record is ignored,
        /// ParameterSeparator between fields, NameSeparator between a field's key and value, and
        /// ValueSeparator between numbers.
        /// </summary>
        public const string ChildrenSeparator = "$";
        public const string ClassSeparator = "@";
        public const string NameSeparator = "%";
        public const string FirstNameSeparator = ":";
        public const string ParameterSeparator = ";";
        public const string ValueSeparator = ",";
        public static List<AbstractButtonSetter.BtnOrObjectInfo> ObjectsList;
        /// <summary>
        /// Maps each name to its parent name and each name to its object. CreateGameObj fills them
        /// during one import, and SetParents consumes and nulls them.
        /// </summary>
        static private Dictionary<string, string> ChildParentDictionary;
        static private Dictionary<string, GameObject> NameObjectDictionary;
        /// <summary>
        /// The root that SetParents attaches unparented objects to; SetSceneSettings destroys it
        /// and creates a new one for each scene.
        /// </summary>
        static GameObject MainObj;
        static private Dictionary<string, int> ObjectIndexDictionary;
        public static List<AbstractButtonSetter.BtnOrObjectInfo> ButtonsList=null;

        /// <summary>
        /// Expects the first line as "&lt;key&gt;:&lt;scene name&gt;", and every later non-empty
        /// line is a record line. Both dictionaries are reset here, so calling this again before
        /// SetParents drops the earlier bookkeeping while its GameObjects remain.
        /// </summary>
        public static void ImportButtons(string Settings, bool bHideObjects = false)
        {
            ChildParentDictionary = new Dictionary<string, string>();
            NameObjectDictionary = new Dictionary<string, GameObject>();

            // Lines are split on '\n' only, so the '\r' of Windows line endings is trimmed from
            // each line and from the scene name.
            string[] MObject_Param = Settings.Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string[] NameParam = MObject_Param[0].Split(FirstNameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 1; i < MObject_Param.Length; i++)
            {
                ParseParam(MObject_Param[i].Trim("\r".ToCharArray()), NameParam[1].Trim("\r".ToCharArray()), bHideObjects);
            }

        }
        
        /// <summary>
        /// A line holds one or more ClassSeparator-joined segments. A segment whose first ':' part
        /// is "camera" (any case, spaces trimmed) carries eleven comma values for Camera.main. Any
        /// other segment is split on ':', and every part of it is parsed as an object record.
        /// </summary>
        private  static void ParseParam(string ParamString, string SceneName, bool bHideObjects = false)
        {
            string[] Params = ParamString.Split(ClassSeparator.ToCharArray());
            for (int i = 0; i < Params.Length; i++)
            {
                
                string[] ParamName = Params[i].Split(":".ToCharArray());
                switch ( ParamName[0].Trim().ToLower())
                {
                    case "camera":
                        Camera cam = Camera.main;
                        // Value order is background colour r,g,b,a, then position x,y,z, then
                        // orthographic size, near clip, far clip and depth. Fewer than eleven
                        // values throws IndexOutOfRangeException, and the invariant culture makes
                        // '.' the decimal point.
                        string[] Cam = ParamName[1].Split(",".ToCharArray());
                        int idx = 0;
                        Color cameraBackgroundColor = new Color(
                                        float.Parse(Cam[idx++], CultureInfo.InvariantCulture),
                                        float.Parse(Cam[idx++], CultureInfo.InvariantCulture),
                                        float.Parse(Cam[idx++], CultureInfo.InvariantCulture),
                                        float.Parse(Cam[idx++], CultureInfo.InvariantCulture));
                        Vector3 CameraPos = new Vector3(
                                        float.Parse(Cam[idx++], CultureInfo.InvariantCulture),
                                        float.Parse(Cam[idx++], CultureInfo.InvariantCulture),
                                        float.Parse(Cam[idx++], CultureInfo.InvariantCulture));

                        cam.orthographicSize = float.Parse(Cam[idx++], CultureInfo.InvariantCulture);
                        cam.nearClipPlane = float.Parse(Cam[idx++], CultureInfo.InvariantCulture);
                        cam.farClipPlane = float.Parse(Cam[idx++], CultureInfo.InvariantCulture);
                        cam.depth = float.Parse(Cam[idx++], CultureInfo.InvariantCulture);
                        cam.backgroundColor = cameraBackgroundColor;
                        cam.transform.position = CameraPos;

                        
                        break;
                    default:
                        // Because j starts at 0, the first ':' part is a record too, not a class
                        // name.
                        for (int j = 0; j < ParamName.Length; j++)
                        {
                            ParseButtonInfo(ParamName[j], SceneName, bHideObjects);
                        }
                    
                    
                    break;
                }
            }
            
            
        }
        /// <summary>
        /// Orthographic size depends only on width/height. Below 1.55 it stays 768; above that it
        /// shrinks by 373.22 per unit of ratio, e.g. 16:9 (1.778) gives 768 - 373.22 * 0.228 ≈ 683.
        /// CamSet supplies only the position, and a coordinate equal to float.NegativeInfinity
        /// keeps the camera's current value.
        /// </summary>
        private static void SetCamPars(EngineScript.CameraSettings CamSet)
        {
            float ratio = (float)Screen.width / (float)Screen.height;

            if (ratio < 1.55f)//iPad
            {
                Camera.main.orthographicSize = 768f;
            }
            else
            {
                Camera.main.orthographicSize = 768f -
                    373.22f * (ratio - 1.55f);
            }
            Vector3 CamPos = Camera.main.transform.position;
            if (CamSet.x != float.NegativeInfinity) CamPos.x = CamSet.x;
            if (CamSet.y != float.NegativeInfinity) CamPos.y = CamSet.y;
            if (CamSet.z != float.NegativeInfinity) CamPos.z = CamSet.z;
            Camera.main.transform.position = CamPos;

        }
        /// <summary>
        /// Applies the first entry whose DeviceScreenType equals DeviceObj.DeviceScreen. Later
        /// matches are ignored, and a null list or no match leaves the camera as it was.
        /// </summary>
        private static void SetCameraParams(List<EngineScript.CameraDeviceSettings> Settings)
        {
            if (Settings == null) return;
            for (int i = 0; i < Settings.Count; i++)
            {
                if (Settings[i].DeviceScreenType == DeviceObj.DeviceScreen)
                {
                    SetCamPars(Settings[i].CamSettings);
                    break;
                }
            }

        }

        /// <summary>
        /// Project-specific camera settings run after the standard ones, so where both match the
        /// device, the project ones win. A scene entry matches when its lower-cased key is a
        /// substring of the scene name, and only the first match in dictionary enumeration order is
        /// applied.
        /// </summary>
        public static void CorrectObjectsSettings(string SceneName)
        {
            SetCameraParams(EngineScript.StandardCamDeviceSettings);
            SetCameraParams(EngineScript.ProjSpecificCamDeviceSettings);
            
            string tmpSceneName = SceneName.ToLower();
            // This local shadows the static MainObj; objects are looked up by name beneath the
            // scene root found by name.
            GameObject MainObj = GameObject.Find("MainSceneObject");

            if (EngineScript.ScenesSettings != null)
            {
                foreach (KeyValuePair<string, EngineScript.DeviceSceneSettings> KP in EngineScript.ScenesSettings)
                {
                    string sceneName = KP.Key.ToLower();

                    if (tmpSceneName.Contains(sceneName))
                    {
                        DeviceObj.ScreenType ScreenType = DeviceObj.DeviceScreen;
                        // When the screen is still unclassified, the width/height ratio picks iPad
                        // or iPod5 settings with 1.57 as the boundary, e.g. 4:3 (1.33) goes to
                        // iPad and 16:9 (1.78) to iPod5.
                        if (ScreenType == DeviceObj.ScreenType.Unknown)
                        {
                            float ratio = (float)Screen.width / (float)Screen.height;
                            if (ratio < 1.57f)//iPad
                            {
                                ScreenType = DeviceObj.ScreenType.iPad;
                            }
                            else//iPod
                            {
                                ScreenType = DeviceObj.ScreenType.iPod5;
                            }
                            Camera.main.orthographicSize = 684f;
                        }

                        EngineScript.DeviceSceneSettings DeviceSceneSett = KP.Value;
                        EngineScript.SceneSpecificCamObjSettings SceneCamObjSettings = DeviceSceneSett.ScenesCamObjSettings[ScreenType];


                        EngineScript.CameraSettings CamSet = SceneCamObjSettings.CamSettings;
                        // SetCamPars recomputes orthographicSize from the ratio, so it replaces
                        // the 684 set above.
                        SetCamPars(CamSet);
                        

                        for (int i = 0; i < SceneCamObjSettings.ObjSettingsList.Count; i++)
                        {

                            EngineScript.ObjectSettings ObjSet = SceneCamObjSettings.ObjSettingsList[i];
                            GameObject gObj= EngineUtils.GetChild(MainObj.transform, ObjSet.ObjName);
                            // A uniform scale sets x and y together; scale_x and scale_y are
                            // checked afterwards and each overrides one axis, so scale 2 with
                            // scale_y 1 gives (2,1). z scale is never changed.
                            if (gObj != null && ObjSet.scale != float.NegativeInfinity)
                            {
                                Vector3 scale = gObj.transform.localScale;
                                scale.x = ObjSet.scale;
                                scale.y = ObjSet.scale;
                                gObj.transform.localScale = scale;
                            }
                            if (gObj != null && ObjSet.scale_x != float.NegativeInfinity)
                            {
                                Vector3 scale = gObj.transform.localScale;
                                scale.x = ObjSet.scale_x;
                                gObj.transform.localScale = scale;
                            }
                            if (gObj != null && ObjSet.scale_y != float.NegativeInfinity)
                            {
                                Vector3 scale = gObj.transform.localScale;
                                scale.y = ObjSet.scale_y;
                                gObj.transform.localScale = scale;
                            }
                            // Position overrides are local to the parent assigned by SetParents,
                            // and NegativeInfinity leaves an axis unchanged.
                            if (gObj != null)
                            {
                                Vector3 pos = gObj.transform.localPosition;
                                if (ObjSet.x != float.NegativeInfinity) pos.x = ObjSet.x;
                                if (ObjSet.y != float.NegativeInfinity) pos.y = ObjSet.y;
                                if (ObjSet.z != float.NegativeInfinity) pos.z = ObjSet.z;
                                gObj.transform.localPosition = pos;
                            }
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Fields come by position: name, position, scale, texture path, width, height, parent
        /// name, button parameters, then MinX, MinY, MaxX, MaxY. Only the value after NameSeparator
        /// is read, so keys are never checked. The texture and parent slots must still be present
        /// when later fields follow, but a key with an empty value gives an empty string because
        /// RemoveEmptyEntries leaves one element. Returns the new object's transform.
        /// </summary>
        private static Transform ParseButtonInfo(string BtnInfo,  string SceneName, bool bHideObjects = false)
        {
            float MinX = 0,
                MinY = 0,
                MaxX = 0,
                MaxY = 0;
            bool bBoxColliderInfo = false;
            string[] BtnAndNamesParams = BtnInfo.Split(ChildrenSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            Transform Parent= null;
            {
                string[] Params = BtnAndNamesParams[0].Split(ParameterSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                int Idx = 0;
                string Name = Params[Idx].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries)[1];
                Idx++;
                string Position = Params[Idx].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries)[1];
                Idx++;
                string Scale = Params[Idx].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries)[1];
                Idx++;
                string PathToTexture = string.Empty;
                if (Params.Length > Idx)
                {
                    string[] PathParams = Params[Idx].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                    if (PathParams.Length > 1)
                    {
                        PathToTexture = PathParams[1];
                    }
                    Idx++;
                }

                string Width = Params[Idx].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries)[1];
                Idx++;

                string Height = Params[Idx].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries)[1];
                Idx++;


                string ParentName = string.Empty;
                if (Params.Length > Idx)
                {
                    string[] ParentParams = Params[Idx].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                    if (ParentParams.Length > 1)
                    {
                        ParentName = ParentParams[1];
                    }
                    Idx++;
                }

                string BtnParams = string.Empty;
                if (Params.Length > Idx)
                {
                    // Button parameters are kept whole, key included, for SetButtonParams to
                    // split.
                    BtnParams = Params[Idx].Trim("\r".ToCharArray());
                    Idx++;
                }
                // Once bounds start, all four fields must follow; a record ending after MinX
                // throws IndexOutOfRangeException.
                if (Params.Length > Idx)
                {
                    string[] MinXStrArr = Params[Idx].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                    MinX = float.Parse(MinXStrArr[1], CultureInfo.InvariantCulture);
                    Idx++;
                    MinXStrArr = Params[Idx].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                    MinY = float.Parse(MinXStrArr[1], CultureInfo.InvariantCulture);
                    Idx++;
                    MinXStrArr = Params[Idx].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                    MaxX = float.Parse(MinXStrArr[1], CultureInfo.InvariantCulture);
                    Idx++;
                    MinXStrArr = Params[Idx].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                    MaxY = float.Parse(MinXStrArr[1], CultureInfo.InvariantCulture);
                    Idx++;
                    // Bounds count only when both extents exceed 4 units, e.g. MinX 10, MaxX 20,
                    // MinY 0, MaxY 3 gives height 3 and no bounds.
                    if (MaxX - MinX > 4 && MaxY - MinY > 4) bBoxColliderInfo = true;
                }

                GameObject NewGObj = CreateGameObj(Name, Position, Scale, PathToTexture,  ParentName, SceneName, Width, Height);

                // Hiding disables only the renderer; the collider and button setup still happen.
                if (bHideObjects)
                {
                    Renderer compRenderer = NewGObj.GetComponent<Renderer>();
                    if (compRenderer != null) compRenderer.enabled = false;
                }
                ButtonObjParams Info = null;
                if (!string.IsNullOrEmpty(BtnParams))
                {
                    Info = SetButtonParams(BtnParams, NewGObj);

                }
                // Bounds apply only to objects that became buttons.
                if (bBoxColliderInfo && Info != null)
                {
                    Info.isBoxColliderInfo = true;
                    Info.MinX = MinX;
                    Info.MinY = MinY;
                    Info.MaxX = MaxX;
                    Info.MaxY = MaxY;
                    BoxCollider BC = Info.gObj.GetComponent<BoxCollider>();
                    if (BC != null)
                    {

                        Vector3 GObjPos = Info.gObj.transform.position;
                        BC.size = new Vector3(MaxX - MinX, MaxY - MinY, 0);
                        // The center is the object's world position minus the bounds' midpoint,
                        // with z fixed at 0.1. For example, position x 100 with MinX 80 and MaxX
                        // 120 gives size 40, midpoint 100 and center x 0.
                        BC.center = new Vector3(GObjPos.x - (MinX + 0.5f * BC.size.x), GObjPos.y - (MinY + 0.5f * BC.size.y), 0.1f);
                        
                    }
                }

                if (NewGObj != null)
                {
                    Parent = NewGObj.transform;
                }
            }
            return Parent;
        }
        /// <summary>
        /// Parses BtnParams as "key%area,group,type[,radioGroup]" and needs at least three comma
        /// values. Each name is compared with the enum member names exactly and case-sensitively,
        /// and an unknown name keeps the default RectBtn, Common or PushButton. A fourth value is
        /// read as the group name only for RadioButton, and the button is created with an empty
        /// Rect.
        /// </summary>
        private static ButtonObjParams SetButtonParams(string BtnParams, GameObject gObj)
        {
            ButtonAreaType btnAreaType = ButtonAreaType.RectBtn;
            ButtonGroupType btnGroupType = ButtonGroupType.Common;
            ButtonType btnType = ButtonType.PushButton;

            string[] BtnAndAreaParams = BtnParams.Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string[] Params = BtnAndAreaParams[1].Split(ValueSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            int Idx = 0;
            foreach (ButtonAreaType v in System.Enum.GetValues(typeof(ButtonAreaType)))
            {
                if (v.ToString() == Params[Idx])
                {
                    btnAreaType = v;
                    break;
                }
            }
            Idx++;
            foreach (ButtonGroupType v in System.Enum.GetValues(typeof(ButtonGroupType)))
            {
                if (v.ToString() == Params[Idx])
                {
                    btnGroupType = v;
                    break;
                }
            }
            Idx++;
            foreach (ButtonType v in System.Enum.GetValues(typeof(ButtonType)))
            {
                if (v.ToString() == Params[Idx])
                {
                    btnType = v;
                    break;
                }
            }
            string GroupName = string.Empty;
            if (btnType == ButtonType.RadioButton && Params.Length > Idx + 1) GroupName = Params[Idx + 1];
            ButtonObjParams Info = null;
            Info = ButtonObj.CreateButtonObj(gObj, btnAreaType, btnGroupType, btnType, new Rect(),  GroupName);
            return Info;
        }
        
        /// <summary>
        /// Width and Height go through int.Parse, so they must be whole numbers. With a texture
        /// path, the object gets a material and a width-by-height rectangle mesh. It also gets a
        /// BoxCollider of that size unless it is named "MainSceneObject" or "main" or either size
        /// is 2 or less. Without a texture path it gets only its transform.
        /// </summary>
        private static GameObject CreateGameObj(string name, string Pos, string Scale, string PathToTexture, string ParentName, string SceneName, string Width, string Height)
        {
          
            int iWidth = int.Parse(Width);
            int iHeight = int.Parse(Height);
            
            string path = "Scenes/" + SceneName + "/Textures/";
            GameObject gObj = new GameObject(name);
            if (!string.IsNullOrEmpty(PathToTexture))
            {
                Shader shader = null;
                // Turns an asset path into a Resources path by dropping the "Assets/Resources/"
                // prefix and the extension, e.g. "Assets/Resources/Ui/btn.png" becomes "Ui/btn".
                string tempPath = PathToTexture.Replace("Assets/Resources/", string.Empty);
                tempPath = System.IO.Path.GetDirectoryName(tempPath) + "/" + System.IO.Path.GetFileNameWithoutExtension(tempPath);

                Texture2D tex = Resources.Load<Texture2D>(tempPath);
                Texture2D Alpha8 = null;
                Material mat = null;
                string name_tex = System.IO.Path.GetFileNameWithoutExtension(PathToTexture);
                string pathToAlpha = "Alpha8/" + name_tex;

                // If a texture with the same file name exists under Alpha8, a shader that takes a
                // separate alpha map is used. Otherwise the first of two unlit transparent shaders
                // that can be found is used.
                Alpha8 = Resources.Load<Texture2D>(pathToAlpha);
                if (Alpha8 == null)
                {

                    shader = Shader.Find("Unlit/AlphaSelfIllumWithFade");
                    if (shader == null)
                    {
                        shader = Shader.Find("Unlit/Transparent");
                    }
                    mat = new Material(shader);
                }
                else
                {
                    shader = Shader.Find("Unlit/AndroidTransparentMorgan");
                    mat = new Material(shader);
                    mat.SetTexture("_AlphaMap", Alpha8);
                }
                mat.mainTexture = tex;

                gObj.AddComponent<MeshRenderer>();
                gObj.GetComponent<Renderer>().material = mat;

                string[] posString = Pos.Split(ValueSeparator.ToCharArray());
                gObj.transform.position = new Vector3(float.Parse(posString[0], CultureInfo.InvariantCulture), float.Parse(posString[1], CultureInfo.InvariantCulture), float.Parse(posString[2], CultureInfo.InvariantCulture));
                // Position and scale are each three invariant-culture numbers joined by
                // ValueSeparator; fewer than three throws.
                if (Scale != string.Empty)
                {
                    string[] scaleString = Scale.Split(ValueSeparator.ToCharArray());
                    gObj.transform.localScale = new Vector3(float.Parse(scaleString[0], CultureInfo.InvariantCulture), float.Parse(scaleString[1], CultureInfo.InvariantCulture), float.Parse(scaleString[2], CultureInfo.InvariantCulture));
                }
                if (!string.IsNullOrEmpty(PathToTexture))
                {
                    tempPath = PathToTexture.Replace("Assets/Resources/", string.Empty);
                    tempPath = System.IO.Path.GetDirectoryName(tempPath) + "/" + System.IO.Path.GetFileNameWithoutExtension(tempPath);

                    gObj.GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load(tempPath, typeof(Texture2D)) as Texture2D;
                    gObj.AddComponent<MeshFilter>();
                    MeshFilter MF = gObj.GetComponent<MeshFilter>();
                    MF.sharedMesh = EngineUtils.CreateRectMesh(iWidth , iHeight  , 1f);
                }
                if (name != "MainSceneObject" && name != "main" && iWidth > 2 && iHeight > 2)
                {
                    float ObjWidth = iWidth;
                    float ObjHeight = iHeight;

                    BoxCollider BC = gObj.AddComponent<BoxCollider>();
                    Vector3 BCSize = new Vector3(ObjWidth, ObjHeight, 0);
                    BC.size = BCSize;
                }
            }
            else
            {
                string[] posString = Pos.Split(ValueSeparator.ToCharArray());
                gObj.transform.position = new Vector3(float.Parse(posString[0], CultureInfo.InvariantCulture), float.Parse(posString[1], CultureInfo.InvariantCulture), float.Parse(posString[2], CultureInfo.InvariantCulture));
                if (Scale != string.Empty)
                {
                    string[] scaleString = Scale.Split(ValueSeparator.ToCharArray());
                    gObj.transform.localScale = new Vector3(float.Parse(scaleString[0], CultureInfo.InvariantCulture), float.Parse(scaleString[1], CultureInfo.InvariantCulture), float.Parse(scaleString[2], CultureInfo.InvariantCulture));
                }

            }

           
            // Names must be unique within one import, because Dictionary.Add throws
            // ArgumentException on a repeated name after the GameObject already exists.
            ChildParentDictionary.Add(name, ParentName);
            NameObjectDictionary.Add(name, gObj);
            return gObj;
        }
        /// <summary>
        /// Clears the object registries through GeneralGameObject, then destroys the root found by
        /// the name MainSceneObject.
        /// </summary>
        public static void RemoveButtons()
        {
            GeneralGameObject.ClearObjectsList();
            GameObject MainObj = GameObject.Find("MainSceneObject");
            GameObject.DestroyImmediate(MainObj);

        }

        /// <summary>
        /// Empties the PlayButton group's button list, replaces the root, imports and parents the
        /// objects, then applies device corrections. The scene name is read again here and, unlike
        /// in ImportButtons, keeps any trailing '\r'; CorrectObjectsSettings matches scene keys as
        /// substrings of it.
        /// </summary>
        public static void SetSceneSettings(string SceneSettings, bool bHideObjects=false)
        {

            if (ButtonsGroup.GroupsList != null)
            {
                if (ButtonsGroup.GroupsList.ContainsKey(ButtonGroupType.PlayButton))
                {
                    ButtonsGroup Group = ButtonsGroup.GroupsList[ButtonGroupType.PlayButton];
                    
                    if (Group.ButtonsInGroup != null) Group.ButtonsInGroup.Clear();
                }
            }
            // Destroys the root built by the previous call through the static field.
            GameObject.DestroyImmediate(MainObj);
            MainObj = null;
            MainObj = new GameObject("MainSceneObject");
            ImportButtons(SceneSettings, bHideObjects);
            SetParents();

            string[] MObject_Param = SceneSettings.Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string[] NameParam = MObject_Param[0].Split(FirstNameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string SceneName = NameParam[1];

            CorrectObjectsSettings(SceneName);
            
        }

        /// <summary>
        /// Each object goes under the object named as its parent. An empty parent name, or one not
        /// created in this import, puts it under MainObj. Because linking waits until all objects
        /// exist, a parent need not come before its child in the text. Both dictionaries are nulled
        /// at the end, so calling this again without a new ImportButtons throws
        /// NullReferenceException.
        /// </summary>
        private static void SetParents()
        {
            foreach (KeyValuePair<string, string> KP in ChildParentDictionary)
            {
                GameObject ct = NameObjectDictionary[KP.Key];
                if (!string.IsNullOrEmpty(KP.Value))
                {
                    if (NameObjectDictionary.ContainsKey(KP.Value))
                    {
                        GameObject pt = NameObjectDictionary[KP.Value];
                        ct.transform.parent = pt.transform;
                    }
                    else
                    {
                        ct.transform.parent = MainObj.transform;
                    }
                }
                else
                {
                    ct.transform.parent = MainObj.transform;
                }
            }
            NameObjectDictionary.Clear();
            NameObjectDictionary = null;
            ChildParentDictionary.Clear();
            ChildParentDictionary = null;
        }
    }
}
