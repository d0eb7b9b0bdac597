/*
 * For every knife listed in a resource file, builds sheet objects cut from that knife's background
 * texture, then lays copies of the sheets out on the screen, scanning right and down, so that no
 * copy overlaps the home button or the spaced footprints of the original sheets. Control runs
 * Start → ReadKnivesInfoList/CollectInfo → ProcessObjects → DistributePuzzles, which calls
 * GetCroppingInfo, MakePuzzle and SetFixedAndMovingObjects and then TryToPlaceAnObject for each
 * copy. When a copy cannot be placed, the background is moved in x, then in y, and if both moves
 * fail it is shrunk by ScaleStep and the object lists are rebuilt. This repeats until every copy
 * fits or the scale falls below MinScale. The current knife, the scale values and the object lists
 * are shared fields, so SaveCoords must run right after DistributePuzzles to write that knife's
 * result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EngineObjects;

public class Packer : MonoBehaviour
{

#pragma warning disable 0169, 0414

    /// <summary>
    /// The placement loop in DistributePuzzles gives up once CurrentScale, after a decrement, is
    /// below this value.
    /// </summary>
    public float MinScale = 0.7f;               // Minimum scale for the object. We should not make it too small.
    public float ScaleStart = 1f;               // Original prototype scale = 1
    public float PersShiftStep_x = 15;           // Shift in pixels of perspective plane along Ox
    public float PersShiftStep_y = 15;           // Shift in pixels of perspective plane along Oy
    /// <summary>
    /// Subtracted from CurrentScale each time neither background move helps; with the defaults the
    /// scale goes 1, 0.95, 0.9 and so on down to about MinScale.
    /// </summary>
    public float ScaleStep = 0.05f;             // Scale difference  
    /// <summary>
    /// Filled once in Start, one entry per nonblank line of the knives info resource, and processed
    /// in that order.
    /// </summary>
    private List<KnifeInfo> KnivesInfoList;        // List of a scenes info of a set of knives
    private Transform MainSceneObj;             // Ref to the MainSceneObj
    private Transform Objects;                  // Ref to the Objects
    /// <summary>
    /// Reset to ScaleStart for each knife and multiplied into OrigPersScale to get
    /// CurrentPersScale.
    /// </summary>
    private float CurrentScale;                 // Scale for the current object in the current set
    private Vector3 OrigPersScale;              // Original scale of an object in the perpective plane (for the prototype only)
    private Vector3 CurrentPersScale;           // Current scale of an object in the perspective plane
    private KnifeInfo CurrentKnife;                // Info for the current scene (set of knives)
    /// <summary>
    /// Set by SaveCoords, which appends the screen type folder; ProcessObjects then writes its
    /// summary file into whatever folder the last SaveCoords call left here.
    /// </summary>
    private string FolderName;                  // Where coords should be saved
    /// <summary>
    /// Chosen by SetScreen; added to each sheet collider's width, and times HeightExpander to its
    /// height, so placed copies keep a gap from the original sheets.
    /// </summary>
    private float ImagesSpacing;                  // Expand colliders
    public  float Spacing_iPad_iPod4 = 20;      // for iPhone4 and iPad
    public  float Spacing_iPhone5 = 50;         // for iPhone5
    /// <summary>
    /// With a spacing of 20 the height grows by 20 * 1.2 = 24 while the width grows by 20.
    /// </summary>
    public  float HeightExpander = 1.2f;           // rectangle expander
    /// <summary>
    /// Parent of the sheets made in CreatePuzzleSheets; destroyed after each knife, which removes
    /// those sheets with it.
    /// </summary>
    private GameObject dummyObj;
    /// <summary>
    /// Indexed in step with CurrentKnife.SheetNames; an entry is null when that sheet name has no
    /// crop data.
    /// </summary>
    private GameObject[] PuzzlesList;
    private List<PuzzleObject> FixedObjects;    // List of fixed objects: screen, home button, etc
    private List<PuzzleObject> MovingObjects;   // List of moving objects for the current state: all puzzle elements with some additional space
    /// <summary>
    /// Rebuilt on every pass of the placement loop and filled by TryToPlaceAnObject; this is what
    /// SaveCoords writes out.
    /// </summary>
    private List<PuzzleObject> PositionedObjects;
    private List<GameObject> WhiteSheets;
    /// <summary>
    /// Copied from DeviceObj.WorldScreenRect; each copy starts its scan at this rect's xMin and
    /// yMax corner.
    /// </summary>
    private Rect ScreenRect;                    // Screen rect
    /// <summary>
    /// Child of the main camera that holds the placed copies; replaced on every call to
    /// SetFixedAndMovingObjects.
    /// </summary>
    private GameObject MovingObjParent;         // Moving objects parent
    private enum ScreenType { iPad, iPod4, iPhone5 };
    private ScreenType CurrentScreen;

    
    /// <summary>
    /// One entry per line of a knife's crop data: the sheet's collider rect, its local position
    /// under the background, and the sheet object made for it.
    /// </summary>
    class SheetInfo
    {
        public Rect SheetCollider;
        public Vector3 pos;
        public GameObject gObj;
    }

    /// <summary>
    /// Filled by CollectInfo from one info line; KnivesCropping is added later by GetCroppingInfo.
    /// </summary>
    class KnifeInfo    // All needed info to place all sheets on the screen:
    {
        public string ObjName;
        public Vector3 pos;
        public Vector3 scale;
        public float rotation;
        public string KnifeName;
        public string[] SheetNames;
        public GameObject Knife;
        public GameObject ParentObj;
        /// <summary>
        /// Keyed by sheet name; stays null until GetCroppingInfo runs for this knife.
        /// </summary>
        public Dictionary<string, SheetInfo> KnivesCropping = null;
    }

    /// <summary>
    /// Pairs a scene object with a world-space Rect; all overlap and screen tests are done on these
    /// rects, not on the objects.
    /// </summary>
    class PuzzleObject
    {
        public GameObject gObj;       // Used only for fixed objects, and the result by the end of script, for the uniform readability
        public Rect bounds;           // To place container in the game.
        public Vector3 shift;            // Used later in the TryToPlace fuction
        public Rect OrigBounds;       // Orig scale is used to place moving objects back after a shift. Also Orig position is used.
        public float yShift;             // To shift an obejct while placing with a smaller shift and check lower area after rough shifting first. Used in PlaceObject && TryToPlaceAnObject
        public Vector3 PrototypePos;     // Position in MovingObjs prototype
        public Vector3 SheetPos;         // More exactly position in MovingObjs prototype
        public Vector3 LastScale;        // For the persective transforming.
    }


    //====================================================

    void Start()
    {
        // Both objects are looked up by name, so the scene must contain them before Start runs.
        MainSceneObj    = GameObject.Find("MainSceneObject").transform;
        Objects         = EngineUtils.GetChild(MainSceneObj, "_OBJECTS_").transform;
        
        MainSceneObj.position = Vector3.zero;
        KnivesInfoList = new List<KnifeInfo>();
        // Must run before ProcessObjects, which iterates the list this fills.
        ReadKnivesInfoList();

        ProcessObjects();
    }

    /// <summary>
    /// Coroutine form of the whole run: it lays out every knife in one step and ends on its first
    /// resume.
    /// </summary>
    IEnumerator PlaceAll()
    {
        ProcessObjects();
        yield break;
    }


    // Functions
    //====================================================
    // Helpers


    void ReadKnivesInfoList()   
    {
        string InfoPath = "KnivesData/KnivesInfo";
        string KnivesInfoFile = EngineUtils.LoadText(InfoPath, EngineUtils.LoadingMethod.FromResources, ".txt");
        // Splitting on newlines and dropping empty entries skips blank lines; any trailing
        // carriage return is left for CollectInfo to trim.
        string[] KnivesNamesList = KnivesInfoFile.Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

        for(int i = 0; i < KnivesNamesList.Length; i++)
        {
            KnifeInfo k = CollectInfo(KnivesNamesList[i]);
            KnivesInfoList.Add(k);
        }
    }

    /// <summary>
    /// Parses one line of ';'-separated fields: object name, knife id, rotation, position "x,y,z"
    /// and scale "x,y,z"; for example "Tree;12_b;90;0,0,0;1,1,1" gives KnifeName "Knife_12",
    /// rotation 90, position zero and unit scale. A line with fewer than five fields throws.
    /// </summary>
    private KnifeInfo CollectInfo(string info)
    {
        KnifeInfo kInfo = new KnifeInfo();
        // Trimming '\r' lets files with CRLF line endings parse the same as LF files.
        string[] knifeInfo = info.Trim('\r').Split(';');

        kInfo.ObjName   = knifeInfo[0];
        // The background object is the child of _OBJECTS_ whose name is the first field.
        kInfo.ParentObj     = EngineUtils.GetChild(Objects, kInfo.ObjName);
        // Only the part of the second field before its first '_' goes into the knife name.
        kInfo.KnifeName = "Knife_" + knifeInfo[1].Split('_')[0];
         
        // The knife's list file holds one sheet name per line; each name is also used as a texture
        // name and as a key in the crop data.
        kInfo.SheetNames = EngineUtils.LoadText("KnivesData/" + kInfo.KnifeName, EngineUtils.LoadingMethod.FromResources, ".txt").Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        for(int i = 0; i < kInfo.SheetNames.Length; i++)
        {
            kInfo.SheetNames[i] = kInfo.SheetNames[i].Trim('\r');
        }
        // Degrees about z; MakePuzzleKnives rotates the sheet meshes by this angle.
        kInfo.rotation = float.Parse(knifeInfo[2]);

        string[] Vector3Parts = knifeInfo[3].Split(',');
        kInfo.pos = new Vector3(float.Parse(Vector3Parts[0]), float.Parse(Vector3Parts[1]), float.Parse(Vector3Parts[2]));
        Vector3Parts = knifeInfo[4].Split(',');
        kInfo.scale = new Vector3(float.Parse(Vector3Parts[0]), float.Parse(Vector3Parts[1]), float.Parse(Vector3Parts[2]));

        return kInfo;
    }

    /// <summary>
    /// Lays out and saves each knife in turn for one fixed screen type, then writes the list of
    /// processed object names.
    /// </summary>
    void ProcessObjects()
    {
        string DummyResult = string.Empty;
        CurrentScreen = ScreenType.iPod4;
        foreach(KnifeInfo knife in KnivesInfoList)
        {
            CurrentKnife = knife;
            DistributePuzzles();
            
            SaveCoords(knife);

            // Destroying the dummy parent also removes this knife's sheet objects hanging under
            // it, and hiding the background leaves only the next knife's background active.
            DestroyImmediate(dummyObj);
            CurrentKnife.ParentObj.SetActive(false);

            DummyResult += knife.ObjName + '\n';
        }
        
        // FolderName here is the screen type subfolder set by the last SaveCoords call.
        EngineUtils.SaveText(FolderName + "/PlacedObjects.txt", DummyResult);
    }


    /// <summary>
    /// Writes one header line, "name;world x scale;x, y, z", followed by one line per positioned
    /// copy, "name;collider center x,y,rect width,height;world x, y, z", into a file named after
    /// the object.
    /// </summary>
    void SaveCoords(KnifeInfo aKnife)
    {
        // Rebuilt on every call so the screen type folder is appended only once.
        FolderName = UnityEngine.Application.dataPath + "/PuzzleKnivesCoords";
        string EOL = "\n";
        string result = aKnife.ObjName + ";" + aKnife.ParentObj.transform.lossyScale.x.ToString() + ";" + aKnife.ParentObj.transform.position.ToString().Trim("()".ToCharArray()) + EOL;
        

        for(int i = 0; i < PositionedObjects.Count; i++)
        {
            // Copies made with Instantiate carry a "(Clone)" suffix; stripping it makes the line
            // name the sheet it came from.
            string ObjName = PositionedObjects[i].gObj.name.Replace("(Clone)", string.Empty);   // For dubs
            Rect PosBounds = PositionedObjects[i].bounds;
            BoxCollider pObjCollider = PositionedObjects[i].gObj.GetComponent<BoxCollider>();
            result +=    ObjName + 
                         ';' + 
                         pObjCollider.center.x.ToString() + ',' + pObjCollider.center.y.ToString() + ',' +    // Bounds
                         PosBounds.width.ToString() + ',' + PosBounds.height.ToString() +
                         ';' + PositionedObjects[i].gObj.transform.position.ToString().Trim("()".ToCharArray()) +
                         EOL;

        }

        // Coordinates for each screen type go to their own subfolder, which CheckDirectory handles
        // before the save.
        FolderName += "/" + CurrentScreen.ToString();
        EngineUtils.CheckDirectory(FolderName);
        EngineUtils.SaveText(FolderName + "/" + aKnife.ObjName + ".txt", result);
    }

    #pragma warning restore 0169, 0414



    /// <summary>
    /// Sets the spacing used around sheets for the given screen type; for one type it also moves
    /// the main camera.
    /// </summary>
    void SetScreen(ScreenType aScreen)
    {
        switch (aScreen)
        {
            case ScreenType.iPad:
                    ImagesSpacing = Spacing_iPad_iPod4;
                break;
            case ScreenType.iPod4:
                    ImagesSpacing = Spacing_iPad_iPod4;
                    Camera.main.transform.position = new Vector3(210, -190);    // For fake camera
                break;
            case ScreenType.iPhone5:
                    ImagesSpacing = Spacing_iPhone5;
                break;
        }
    }

    /// <summary>
    /// Reads CropData/&lt;object name&gt;, one sheet per line as "name;x,y,w,h;px,py,pz", into a
    /// fresh KnivesCropping dictionary. A repeated sheet name makes Dictionary.Add throw.
    /// </summary>
    void GetCroppingInfo(KnifeInfo aKnife)   
    {
        Dictionary<string, Rect> SheetsInfo = new Dictionary<string,Rect>();
        string[] SheetsInfoFile = EngineUtils.LoadText("CropData/" + aKnife.ObjName, EngineUtils.LoadingMethod.FromResources, ".txt").Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        aKnife.KnivesCropping = new Dictionary<string, SheetInfo>();
        for(int i = 0; i < SheetsInfoFile.Length; i++)
        {
            string SheetInfo = SheetsInfoFile[i].Trim("\r".ToCharArray());
            string[] SheetProps = SheetInfo.Split(";".ToCharArray());
            string[] Vector2Parts = SheetProps[1].Split(",".ToCharArray());
            Rect CenteringRect = new Rect(float.Parse(Vector2Parts[0]), 
                                          float.Parse(Vector2Parts[1]), 
                                          float.Parse(Vector2Parts[2]), 
                                          float.Parse(Vector2Parts[3]));
            SheetInfo SheetInfoStruct = new SheetInfo();
            SheetInfoStruct.SheetCollider = CenteringRect;
            
            Vector2Parts = SheetProps[2].Split(",".ToCharArray());
            SheetInfoStruct.pos = new Vector3(float.Parse(Vector2Parts[0]), float.Parse(Vector2Parts[1]), float.Parse(Vector2Parts[2]));

            aKnife.KnivesCropping.Add(SheetProps[0], SheetInfoStruct);
        }
    }




    /// <summary>
    /// Creates one textured object per sheet name that has crop data, places it at its crop
    /// position under Original, and rotates its mesh about z by the knife's rotation. Missing
    /// sheets leave a null in the result so indices still match SheetNames.
    /// </summary>
    GameObject[] MakePuzzleKnives(GameObject Original, float rotation)
    {
        GameObject[] PuzzlesList = new GameObject[CurrentKnife.SheetNames.Length];
        
        float xShift = 0;
        float yShift = 0;
        Vector3 entryRotation = new Vector3(0, 0, rotation);
        Vector3 entryShift = Vector3.zero;
        Vector3 entryScale = Vector3.one;
       
        // Making a square
        for(int ii = 0; ii < CurrentKnife.SheetNames.Length; ii++)
        {
            string SheetName = CurrentKnife.SheetNames[ii];
            PuzzlesList[ii] = null;
            // Sheets without crop data are skipped, which leaves the null set just above.
            if(!CurrentKnife.KnivesCropping.ContainsKey(SheetName))
                continue;
            Vector3 pos = CurrentKnife.KnivesCropping[SheetName].pos;
            string ObjPath = "PuzzleData/KnivesTextures/" + SheetName;
            
            GameObject SquareObj = ButtonObj.CreateObjectFromTexture(SheetName, ObjPath);
            SquareObj.transform.parent = Original.transform;
            SquareObj.transform.localPosition = pos;
            #region convert
            MeshFilter objMesh = SquareObj.GetComponent<MeshFilter>();
            Vector3[] vert = objMesh.sharedMesh.vertices;
            Vector3[] meshVerts = new Vector3[vert.Length];
            Vector2[] MeshUV = objMesh.sharedMesh.uv;

            Quaternion rotationEntry = Quaternion.Euler(entryRotation);
            // Combine transformations.  
            Matrix4x4 m = Matrix4x4.TRS(entryShift, rotationEntry, entryScale);
            for (int i = 0; i < vert.Length; i++)
            {
                meshVerts[i] = m.MultiplyPoint3x4(vert[i]);
                MeshUV[i] = (Vector2)(rotationEntry * MeshUV[i]);
            }

            // UpdateMesh  
            objMesh.sharedMesh.vertices = meshVerts;
            // Renderer bounds come from the mesh bounds, and CreatePuzzleSheets sizes each cut
            // from them, so they must be recalculated after the vertices move.
            objMesh.sharedMesh.RecalculateBounds();
            objMesh.sharedMesh.RecalculateNormals(); // For the lighting              
            #endregion

            PuzzlesList[ii] = SquareObj;
        }
        return PuzzlesList;

    }

    /// <summary>
    /// For each sheet, cuts the matching area of the background texture onto the sheet object,
    /// records the sheet in the crop data, and moves it under a new dummy child of the background.
    /// </summary>
    void CreatePuzzleSheets(Texture tex, GameObject Original, GameObject Background, float rotation, GameObject[] Puzzles)
    {
        float xShift = 0;
        float yShift = 0;
        dummyObj = new GameObject("dummy");
        dummyObj.transform.parent = Background.transform;
        dummyObj.transform.localPosition = Vector3.zero;

        for (int iii = 0; iii < Puzzles.Length; iii++)
        {
            if(Puzzles[iii] == null) continue;
            Vector3 CurrPos = Puzzles[iii].transform.localPosition;
            float posX = CurrPos.x;
            float posY = CurrPos.y;
            GameObject Puzzle = Puzzles[iii];
            // Each later sheet gets a z one Heap_zStep further negative, so sheets are stacked at
            // distinct depths while cut.
            Puzzle.transform.localPosition = new Vector3(posX, posY, -zStackManager.Heap_zStep * (iii + 1));
            // The rect's corner is the sheet's offset plus the background's half size minus half
            // the sheet's size, which measures from the background's left and bottom edges; with
            // background extents x of 500, offset x 100 and sheet width 60, the rect starts at x
            // 570.
            Rect PuzzleRect = new Rect(posX + Background.GetComponent<Renderer>().bounds.extents.x - Puzzle.GetComponent<Renderer>().bounds.size.x / 2,
                                       posY + Background.GetComponent<Renderer>().bounds.extents.y - Puzzle.GetComponent<Renderer>().bounds.size.y / 2,
                                       Puzzle.GetComponent<Renderer>().bounds.size.x,
                                       Puzzle.GetComponent<Renderer>().bounds.size.y);
                       
            CutPartOfImage.MakePuzzleImage(tex, PuzzleRect, Puzzle, 1.0f, rotation, "Custom/PuzzleShader");

            // Looked up by the object's name, so the object must carry its sheet name or this
            // throws KeyNotFoundException.
            CurrentKnife.KnivesCropping[Puzzle.name].gObj = Puzzle;
            Puzzle.transform.parent = dummyObj.transform;
            // Restoring the saved local position undoes the temporary z stacking after the
            // reparent.
            Puzzle.transform.localPosition = CurrPos;

        }
        dummyObj.transform.localPosition = Vector3.zero;
    }



    /// <summary>
    /// The background is both the parent of the sheets and the source of the texture they are cut
    /// from.
    /// </summary>
    void MakePuzzle()
    {
        PuzzlesList = MakePuzzleKnives(CurrentKnife.ParentObj, CurrentKnife.rotation); 

        CreatePuzzleSheets(CurrentKnife.ParentObj.GetComponent<Renderer>().sharedMaterial.mainTexture, CurrentKnife.ParentObj, CurrentKnife.ParentObj, CurrentKnife.rotation, PuzzlesList);
    }

    /// <summary>
    /// Puts the background at pos in the camera's local x and y while keeping its depth relative to
    /// the camera; setting the parent back to MainSceneObj keeps the resulting world position.
    /// </summary>
    void SetObject(Vector3 pos)
    {
        Camera camera = Camera.main;

        CurrentKnife.ParentObj.transform.parent = camera.transform;
        pos.z = CurrentKnife.ParentObj.transform.localPosition.z;
        CurrentKnife.ParentObj.transform.localPosition = pos;
        CurrentKnife.ParentObj.transform.parent = MainSceneObj;
    }


    /// <summary>
    /// Transforms four corners of the box collider to world space and returns their x and y extent
    /// as a Rect whose y is the top edge and whose size is one unit larger than the span; for x
    /// from -10 to 10 the width is 21.
    /// </summary>
    Rect ColliderData(GameObject gObj)
    {
        BoxCollider col = gObj.GetComponent<BoxCollider>();
        Vector3 cen = col.center;
        Vector3 ext = col.extents;
        
        Vector3[] globalCenterPoints = new Vector3[4];
        
        float xMin = Mathf.Infinity;
        float yMin = Mathf.Infinity;
        float xMax = -Mathf.Infinity;
        float yMax = -Mathf.Infinity;
        
        for (int i = 0; i < 4; i++)
        {
            Vector3 v = ext;
            // For i from 0 to 3 the z sign is +1 every time, so the four corners all lie on one
            // face of the box.
            v.Scale(new Vector3(((i&1)==0)?1:-1, ((i&2)==0) ? 1:-1, ((i&4)==0)?1:-1));
            Vector3 vertex = cen + v;
            Vector3 global = gObj.transform.TransformPoint(vertex);
            globalCenterPoints[i] = global;
            if (xMin > global.x)
                xMin = global.x;
            if (yMin > global.y)
                yMin = global.y;
            if (xMax < global.x)
                xMax = global.x;
            if (yMax < global.y)
                yMax = global.y;
        }
        
        Rect bounds = new Rect(xMin, yMax, xMax - xMin + 1, yMax - yMin + 1);
        return bounds;
    }

    /// <summary>
    /// Builds a Rect from the collider's world-space axis-aligned bounds, dropping z.
    /// </summary>
    Rect ColliderData_0(GameObject gObj)
    {
        BoxCollider bc = gObj.GetComponent<BoxCollider>();

        Bounds bounds = bc.bounds;
        return new Rect()
        {
            height = bounds.size.y,
            width = bounds.size.x,
            center = bounds.center
        };
    }


    // For resizing, Rect.Overlaps checks fixed screen rect, so you shoulld check only from the all sides and only check from right and down
    bool CheckCoords(Rect r, bool bCheckAll = false)
    {
        bool result = true;
        Rect screen = DeviceObj.WorldScreenRect;

        if(bCheckAll)
            result = !(r.xMin < screen.xMin ||
                       r.yMin < screen.yMin ||
                       r.xMax > screen.xMax ||
                       r.yMax > screen.yMax);
        else
            result = !(r.yMin < screen.yMin ||
                       r.xMax > screen.xMax);

        return result;
    }

    /// <summary>
    /// Moves the object by the given world offset and keeps the move only if every collider in its
    /// hierarchy stays fully on screen; otherwise it restores the old position and returns false.
    /// </summary>
    bool bPlaceParentObj(GameObject gObj, float xShift, float yShift)
    {
        bool bCheckPlace = false;
        Vector3 pos = gObj.transform.position;
        Vector3 oldPos = pos;
        pos.x += xShift;
        pos.y += yShift;
        gObj.transform.position = pos;
        bCheckPlace = bCheckChild(gObj.transform);
        if(!bCheckPlace) gObj.transform.position = oldPos;
        return bCheckPlace;
    }

    /// <summary>
    /// Recursive test over the whole hierarchy; objects without a collider count as fitting, and
    /// &amp;= still visits every child after one fails.
    /// </summary>
    bool bCheckChild(Transform Parent)
    {
        bool bCheckPlace = true;

            BoxCollider bCol = Parent.gameObject.GetComponent<BoxCollider>();
            if(bCol != null)
            {
                Rect parentRect = GetRect(bCol, Parent.lossyScale);
                bCheckPlace = CheckCoords(parentRect, true);
            }
            foreach(Transform child in Parent)
            {
                bCheckPlace &= bCheckChild(child);
            }
            return bCheckPlace;
    }

    /// <summary>
    /// Tries moving the rect by the offset; it commits the new rect and adds the offset to SheetPos
    /// only if the bottom and right edges stay on screen, and on failure leaves the object
    /// unchanged.
    /// </summary>
    bool PlaceObject(PuzzleObject pObj, float xShift, float yShift)
    {
        bool result = false;
        Vector3 offset = new Vector3(xShift, yShift, 0);
        Rect oldBounds = pObj.bounds;
        Rect bounds = oldBounds;
        bounds.center += new Vector2(offset.x, offset.y);

        result = CheckCoords(bounds);
        if(result)
        {
            pObj.bounds = bounds;
            pObj.SheetPos += offset;
        }
        return result;
    }

    /// <summary>
    /// Edge tests use strict comparisons, so rects that only touch do not count; with a spanning x
    /// 0 to 10 and b spanning 10 to 20, 10 &gt; 10 is false and there is no intersection.
    /// </summary>
    public static bool Intersect(Rect a, Rect b)
    {
        FlipNegative(ref a);
        FlipNegative(ref b);

        bool c1 = a.xMin < b.xMax;
        bool c2 = a.xMax > b.xMin;
        bool c3 = a.yMin < b.yMax;
        bool c4 = a.yMax > b.yMin;

        return c1 && c2 && c3 && c4;
    }

    /// <summary>
    /// Turns a negative size into the same area with a positive size; x 100 with width -30 becomes
    /// x 70 with width 30, and height is handled the same way.
    /// </summary>
    public static void FlipNegative(ref Rect r)
    {
        float width;
        if (r.width < 0)
        {
            float x = r.x;
            r.width = (width = r.width * -1);
            r.x = x - width;
        }
        if (r.height < 0)
        {
            float y = r.y;
            r.height = (width = r.height * -1);
            r.y = y - width;
        }
    }

    /// <summary>
    /// Sizes the rect from the collider size times the given scale, ignoring rotation, and centers
    /// it on the collider's world center; a collider of 100 by 50 at scale 0.5 gives a 50 by 25
    /// rect.
    /// </summary>
    Rect GetRect(BoxCollider bc, Vector3 scale)
    {
        Vector3 scaledSize = new Vector3(scale.x * bc.size.x, scale.y * bc.size.y, scale.z * bc.size.z);
        Vector3 worldCenter = bc.transform.TransformPoint(bc.center);
        Vector3 MinPos = worldCenter - scaledSize / 2;
        Vector3 MaxPos = worldCenter + scaledSize / 2;
        Rect r = DeviceObj.CreateRect(MinPos, MaxPos);
        // Setting the center last puts the rect on the collider's world center whatever corner
        // CreateRect used.
        r.center = worldCenter;

        return r;
    }

    /// <summary>
    /// Returns true when the rect overlaps a fixed object or an already positioned copy, meaning
    /// the spot is taken; it stops at the first hit.
    /// </summary>
    bool CheckIntersection(PuzzleObject pObj)
    {
        bool result = false;

        Rect pObjRect = pObj.bounds;

        // For the fixed objects
        for(int i = 0; i < FixedObjects.Count; i++)
        {
            Rect fObjRect = FixedObjects[i].bounds;
            bool intersect = Intersect(pObjRect, fObjRect);
            if(intersect)
            {
                result = true;
                break;
            }
        }

        // For already positioned objects
        if(!result)
        {
            for (int i = 0; i < PositionedObjects.Count; i++)
            {
                Rect posObj = PositionedObjects[i].bounds;
                bool intersect = Intersect(pObjRect, posObj);
                if (intersect)
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Scans for a free spot for one copy: it starts at the screen's top-left, steps right by
    /// PlacingShift while the spot overlaps something, and when the right edge is passed drops a
    /// row and starts again near the left. It returns false once a row would fall below the screen.
    /// </summary>
    bool TryToPlaceAnObject(PuzzleObject pObj)
    {
        bool result = false;
        bool bCheckPlace;

        float PlacingShift = 5; 
        float RoughShift = PlacingShift;
        
        Rect ObjectRect = pObj.bounds;
        float halfWidth  = ObjectRect.width / 2;
        // Abs keeps the start position right for rects whose height is negative.
        float halfHeight = Mathf.Abs(ObjectRect.height) / 2;
        float xShift = 0;
        float yShift = 0;

        Vector2 StartPos = Vector2.zero;
        StartPos.x = ScreenRect.xMin + halfWidth;// Xmin is absolute
        StartPos.y = ScreenRect.yMax - halfHeight;//Ymax is absolute
        
        pObj.bounds.center = StartPos;
        pObj.gObj.SetActive(true);

        bool bRoughShiftWasApplied = false;
        Vector2 RoughShiftPos = Vector2.zero;
        float xOrigPos = StartPos.x;
        // Starts from the shift kept from an earlier call for this object, so a retry after the
        // background moves begins its row count from there.
        pObj.yShift = pObj.shift.y;

        pObj.OrigBounds = pObj.bounds;
        bool bCheckBounds = PlaceObject(pObj, xShift, yShift);
        bool bOutExtProcedure = true; 
        while(bOutExtProcedure)
        {
            xShift = 0;

            // rough shift for progress
            pObj.bounds.center = new Vector2(ScreenRect.xMin + halfWidth + RoughShift, pObj.bounds.center.y);
            bCheckBounds = PlaceObject(pObj, xShift, yShift);

            bool bOutInntProcedure = true;
            while(bOutInntProcedure)
            {
                bCheckPlace = CheckIntersection(pObj);
                if(!bCheckPlace)
                {
                    // The object is moved by the gap between the rect center and its collider's
                    // world center, so the collider, not the pivot, lands on the rect; z comes
                    // from the collider so depth is unchanged.
                    Vector3 newPos = (Vector3)pObj.bounds.center;

                    BoxCollider cBC     = pObj.gObj.GetComponent<BoxCollider>();
                    Vector3 cCenter     = cBC.transform.TransformPoint(cBC.center);
                    newPos.z            = cCenter.z;
                    Vector3 scaledCOrig = pObj.gObj.transform.position + newPos - cCenter;
                    pObj.gObj.transform.position = scaledCOrig;

                    PositionedObjects.Add(pObj);

                    bOutInntProcedure    = false;
                    bOutExtProcedure = false;
                    result           = true;
                }
                else
                {
                    xShift = RoughShift;
                    bCheckBounds = PlaceObject(pObj, xShift, yShift);
                    if(!bCheckBounds)
                    {
                        yShift = -PlacingShift;
                        xShift = 0;
                        float xNew = ScreenRect.xMin + halfWidth + RoughShift;
                        // A new row restores the top-left start, lowers it by the accumulated
                        // yShift, then PlaceObject lowers it one more step; starting from no
                        // shift, the rows sit 10, 15, 20 units below the top.
                        pObj.bounds = pObj.OrigBounds;
                        pObj.yShift += yShift;
                        pObj.shift  = new Vector3(0, yShift, 0);
                        pObj.bounds.center = new Vector2(xNew, pObj.bounds.center.y + pObj.yShift);
                        bCheckBounds = PlaceObject(pObj, xShift, yShift);
                        yShift = 0;
                        // The lower row would leave the screen, so the search ends with result
                        // still false.
                        if(!bCheckBounds)
                        {
                            bOutInntProcedure = false;
                            bOutExtProcedure = false;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Orders by area times width, largest first, by negating the key; a 100 by 50 rect gives
    /// -500000 and an 80 by 80 rect -512000, so the 80 by 80 rect comes first.
    /// </summary>
    int SortBySize(PuzzleObject o1, PuzzleObject o2)
    {
        Rect r1 = o1.bounds;
        Rect r2 = o2.bounds;
        float s1 = -Mathf.Abs(r1.width * r1.height) * r1.width;
        float s2 = -Mathf.Abs(r2.width * r2.height) * r2.width;
        return s1.CompareTo(s2);
    }

    /// <summary>
    /// Recomputes each fixed rect from its collider at its LastScale, for use after the background
    /// has moved or been scaled.
    /// </summary>
    void UpdateFixedObjects()
    {
        for (int i = 0; i < FixedObjects.Count; i++)
        {
            PuzzleObject pObj = FixedObjects[i];
            pObj.bounds = GetRect(pObj.gObj.GetComponent<BoxCollider>(), pObj.LastScale);
            pObj.OrigBounds = pObj.bounds;
            pObj.shift = Vector3.zero;
            pObj.SheetPos = pObj.bounds.center;
        }
    }

    /// <summary>
    /// Rebuilds both lists for the current knife and scale. Fixed objects are the home button and
    /// each original sheet with its collider widened by the spacing; moving objects are hidden
    /// copies of those sheets under a new camera child, sorted largest first.
    /// </summary>
    void SetFixedAndMovingObjects()
    {
        Camera camera = Camera.main;

        FixedObjects = new List<PuzzleObject>();
        PuzzleObject pObj = new PuzzleObject();
        pObj.gObj = GameObject.Find("HomeBtn");
        pObj.bounds = GetRect(pObj.gObj.GetComponent<BoxCollider>(), pObj.gObj.transform.lossyScale);
        pObj.LastScale = pObj.gObj.transform.lossyScale;
        pObj.OrigBounds = pObj.bounds;
        pObj.shift = Vector3.zero;
        FixedObjects.Add(pObj);

        #region - For minor objects
        // For moving objects
        MovingObjects = new List<PuzzleObject>();
        // Destroy is deferred to the end of the frame, and the field is replaced at once with the
        // new parent.
        Destroy(MovingObjParent);
        MovingObjParent = new GameObject("MovingObjParent");
        MovingObjParent.transform.parent = camera.transform;
        MovingObjParent.transform.localPosition = Vector3.zero;

        Vector3 ParentScale = CurrentKnife.ParentObj.transform.localScale;
        // Making a square
        for (int iii = 0; iii < CurrentKnife.SheetNames.Length; iii++)
        {
            string SheetName = CurrentKnife.SheetNames[iii];


            if (!CurrentKnife.KnivesCropping.ContainsKey(SheetName))
                continue;

            SheetInfo info = CurrentKnife.KnivesCropping[SheetName];
            Rect NewRect = info.SheetCollider;
            NewRect.width  += ImagesSpacing;
            float SpacingHeightExpanded = ImagesSpacing * HeightExpander;
            NewRect.height += SpacingHeightExpanded;
            // Growing the size keeps the lower-left corner, so shifting the center back by half
            // the growth spreads it evenly; with a rect at 0,0 of 100 by 50, spacing 20 and height
            // spacing 24, the result is -10,-12 with size 120 by 74.
            NewRect.center = new Vector2(NewRect.center.x - ImagesSpacing / 2, NewRect.center.y - SpacingHeightExpanded / 2);

            #region Fixed sheets
            // Making square's copy collider
            GameObject PuzzleSheet = PuzzlesList[iii];
            PuzzleSheet.transform.parent = info.gObj.transform;
            
            BoxCollider col = PuzzleSheet.AddComponent(typeof(BoxCollider)) as BoxCollider;
            
            Vector3 center = new Vector3(NewRect.center.x, NewRect.center.y);
            Vector3 size = new Vector3(NewRect.width, NewRect.height, 1);
            col.size = size;
            col.center = center;
            
            //Fixed sheet expanded
            pObj = new PuzzleObject();
            pObj.gObj = PuzzleSheet;
            
            pObj.bounds = GetRect(col, CurrentPersScale);
            pObj.LastScale = CurrentPersScale;
            pObj.OrigBounds = pObj.bounds;
            pObj.shift = Vector3.zero;
            pObj.SheetPos = pObj.bounds.center;

            FixedObjects.Add(pObj);
            #endregion

            #region Moving objects

            PuzzleSheet = Instantiate(PuzzleSheet);
            PuzzleSheet.transform.parent = MovingObjParent.transform;
            Vector3 movingPos = PuzzleSheet.transform.localPosition;
            // Copies sit at local z 20 under the camera child.
            movingPos.z = 20;
            PuzzleSheet.transform.localPosition = movingPos;
            Vector3 movingScale = PuzzlesList[iii].transform.lossyScale;
            // Stays hidden until TryToPlaceAnObject activates it.
            PuzzleSheet.SetActive(false);
            
            pObj = new PuzzleObject();
            pObj.gObj = PuzzleSheet;
            Vector3 persScale = movingScale;
            
            pObj.bounds = GetRect(PuzzleSheet.GetComponent<BoxCollider>(), persScale);
            pObj.LastScale = persScale;
            pObj.OrigBounds = pObj.bounds;
            pObj.shift = Vector3.zero;
            MovingObjects.Add(pObj);

            #endregion
        }
        #endregion

        // The sort uses the rects just computed at each copy's own scale, before they are
        // recomputed at unit scale below.
        MovingObjects.Sort(SortBySize);


        CurrentKnife.ParentObj.transform.localScale = CurrentPersScale;
        MovingObjParent.transform.localScale = new Vector3(CurrentScale, CurrentScale, 1);

        // Rects are remeasured at unit scale now that the parents carry the scale, and each center
        // is kept as PrototypePos.
        for (int i = 0; i < MovingObjects.Count; i++)
        {

            pObj = MovingObjects[i];
            Vector3 pScale = Vector3.one;

            Rect objRect = GetRect(pObj.gObj.GetComponent<BoxCollider>(), pScale);
            pObj.LastScale = pScale;
            pObj.PrototypePos = objRect.center;
            pObj.bounds.center = pObj.PrototypePos;
        }

        EngineUtils.UpdateChildrenCoords(CurrentKnife.ParentObj);
        UpdateFixedObjects();

    }

    /// <summary>
    /// Lays out one knife: builds its sheets, fits the background to the camera, then repeats the
    /// placement pass, moving or shrinking the background after each failed pass.
    /// </summary>
    void DistributePuzzles()
    {
        SetScreen(CurrentScreen);

        CurrentKnife.ParentObj.SetActive(true);
        GetCroppingInfo(CurrentKnife);
        
        MakePuzzle();

        Camera camera = Camera.main;
        // Maps the texture height to 90% of the camera's visible height; an orthographic size of
        // 384 and a texture 1024 high give a scale of 768 * 0.9 / 1024 = 0.675.
        CurrentKnife.ParentObj.transform.localScale = (Vector3.one) * (camera.orthographicSize * 2.0f * 0.9f) / CurrentKnife.ParentObj.GetComponent<Renderer>().sharedMaterial.mainTexture.height;
        OrigPersScale = CurrentKnife.ParentObj.transform.localScale;

        // The camera and device are set up before WorldScreenRect is read.
        CameraObj.SetCamera();
        DeviceObj.Initialize();
        
        ScreenRect = DeviceObj.WorldScreenRect;
        CurrentScale = ScaleStart;
        CurrentPersScale = new Vector3(OrigPersScale.x * CurrentScale, OrigPersScale.y * CurrentScale, 1);
        SetFixedAndMovingObjects();
        bool Operation = true;

        #region Scene replacing 0
        // Centers the background on the camera, then refreshes the fixed rects for its new
        // position.
        SetObject(Vector3.zero);
        UpdateFixedObjects();
        #endregion

        while(Operation)
        {
            PositionedObjects = new List<PuzzleObject>();
            
            #region Cleaning up
            bool bPlaceAll = true;

            if(WhiteSheets != null)
            {
                foreach(GameObject wh in WhiteSheets)
                {
                    DestroyImmediate(wh);
                }
            }
            WhiteSheets = new List<GameObject>();
            #endregion

            // Copies are tried largest first, and a pass stops at the first one that does not fit.
            for(int i = 0; i < MovingObjects.Count; i++)
            {
                PuzzleObject pObj = MovingObjects[i];
                bPlaceAll = TryToPlaceAnObject(pObj);
                if(!bPlaceAll) break;
            } //for(int i = 0; i < MovingObjects.Count; i++)

            // bPlaceAll == false
            if(!bPlaceAll)
            {
                // The background is moved by PersShiftStep_x in x first and by PersShiftStep_y in
                // y only if that fails; accepted moves add up across passes because nothing
                // re-centers it in between.
                bool bPlaceCheck = bPlaceParentObj(CurrentKnife.ParentObj, PersShiftStep_x, 0);
                if(!bPlaceCheck)
                {
                    bPlaceCheck = bPlaceParentObj(CurrentKnife.ParentObj, 0, PersShiftStep_y);
                }
                UpdateFixedObjects();

                if(!bPlaceCheck)
                {
                    // scaling the parent object and starting circle again
                    #region Resizing objs and screen
                    CurrentScale -= ScaleStep;
                    // When the scale falls below MinScale the loop ends, and PositionedObjects
                    // keeps only the copies placed in the last pass.
                    if(CurrentScale >= MinScale) // minimum problem
                    {
                        CurrentPersScale = new Vector3(OrigPersScale.x * CurrentScale, OrigPersScale.y * CurrentScale, 1);
                        CurrentKnife.ParentObj.transform.localScale = CurrentPersScale;
                        MovingObjParent.transform.localScale = CurrentPersScale;
                        Debug.Log("=========== Scaling the main object. New scale = " + CurrentPersScale.x +
                                  ", CurrentKnife.localScale = " + CurrentKnife.ParentObj.transform.lossyScale +
                                  ", MovingObjParent.localScale = " + MovingObjParent.transform.lossyScale
                                  );


                        #region Scene replacing
    

                        SetObject(Vector3.zero);
                        // Re-centering and rebuilding both lists makes the next pass start from
                        // the new scale.
                        SetFixedAndMovingObjects();
                        #endregion
                    }
                    else
                    {
                        Operation = false;
                    }
                    #endregion
                }
            }
            // bPlaceAll == true
            else
            {
                Operation = false;
            }
        }
    }
}
