using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;


namespace EngineObjects
{
    // static class with sub-static classes. Includes methods for:
    //    Loading and Saving Text with different LoadingMethods and SavingMethods
    //    Creating directories
    //    Creating Mesh (maybe some other geometrical objects)
    //    Calculating Bounds
    //    Coords shuffling (used in a puzzle game to create first permutation, that will be solved by user)
    public static class EngineUtils
    {        
        // ------------------- LOADING AND SAVING ALGORITHMS ------------------------------
        public enum SavingMethod { None, ToResources, ToAssets };
        public enum LoadingMethod { None, FromResources, FromAssets };

        // gets path to save text and more information on whether we want to save it to the folder with assets or with the game resources (compilable)
        public static void SaveText(string path, string text, SavingMethod _SavingMethod = SavingMethod.None) //SavingMethod = None, by default, means it will be saved to the game directory, not to Unity folder
        {
            string s1 = Application.dataPath;

            switch (_SavingMethod)
            {
                case SavingMethod.ToAssets: 
                    path = s1 + path;
                    break;
                case SavingMethod.ToResources: 
                    path = s1 + "/Resources/" + path;
                    break;
                default:
                    break;
            }

            CheckDirectory(Path.GetDirectoryName(path));

            FileStream f = new FileStream(path, FileMode.Create); //creating FileStream object to edit the particular file
            StreamWriter w = new StreamWriter(f); //creating StreamWriter object to write the text
            w.Write(text); //writing the text
            w.Flush();//flushing the writer
            w.Close(); //closing the writer
            Thread.Sleep(100);
        }

        // gets a Path to Load text from and more information on whether we want to save it from the folder with assets or with the game resources (compilable)
        public static string LoadText(string path, LoadingMethod _LoadingMethod = LoadingMethod.None, string extension = ".txt") //LoadingMethod = None, by default, means it will be loaded from the game directory, not from  the Unity Assets
        {
            string s1 = Application.dataPath;
            string s2 = string.Empty;
            switch (_LoadingMethod)
            {
                case LoadingMethod.None:
                    if (File.Exists(path))
                    {
                        StreamReader r = new StreamReader(path);
                        s2 = r.ReadToEnd().Trim(" \r".ToCharArray());
                        r.Close();
                    }
                    break;
                case LoadingMethod.FromAssets:
                    path = s1 + path + extension;
                    if (!File.Exists(path)) 
                        return string.Empty;
                    StreamReader r1 = new StreamReader(path);
                    s2 = r1.ReadToEnd().Trim(" \r".ToCharArray());
                    r1.Close();
                    break;
                case LoadingMethod.FromResources:
                    TextAsset t = Resources.Load(path) as TextAsset;
                    if (t != null)
                        s2 = t.text.Trim(" \r".ToCharArray());
                    else
                        s2 = string.Empty;
                    break;
                default:
                    break;
            }
            return s2;
        }

        /* ---------------------- WORKING WITH DIRECTORY -------------------------------- */
        // Checks existence of directory and creates (if necessary) directory along a particular path
        public static void CheckDirectory(string DirectoryPath)
        {
            if (!string.IsNullOrEmpty(DirectoryPath) && !Directory.Exists(DirectoryPath))
            {
                Directory.CreateDirectory(DirectoryPath);
                int numTries = 0;
                while (!Directory.Exists(DirectoryPath))
                {
                    Thread.Sleep(100);
                    numTries++;
                    if (numTries >= 10)
                        break;
                }
            }
        }

        /* ------------------- CREATING MESH ---------------------------------------------*/
        // creates a rectangular mesh
        public static Mesh CreateRectMesh(float _size_x, float _size_y, float MeshScale = 1.0f)
        {
            float _sx = 0.5f * _size_x * MeshScale;
            float _sy = 0.5f * _size_y * MeshScale;
            Mesh mesh = new Mesh ();
            Vector3[] vertices = new Vector3[]
                {
                    new Vector3 (-_sx, _sy, 0.1f),
                    new Vector3 ( _sx, _sy, 0.1f),
                    new Vector3 ( _sx, -_sy, 0.1f),
                    new Vector3 (-_sx, -_sy, 0.1f),
                };
            Vector2[] texCoords = new Vector2[]
                {
                    new Vector2 (0f, 1f),
                    new Vector2 (1f, 1f),
                    new Vector2 (1f, 0f),
                    new Vector2 (0f, 0f),
                };
            int[] triangles = new int[]
                {
                    0,1,2,
                    0,2,3,
                };

            mesh.vertices = vertices;
            mesh.uv = texCoords;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }


        /* ---------------------------- OTHER FUNCTIONS (FOR SPECIAL GAME SPECIFIC PURPOSES) ------------------------------- */
        // in one of the scenes, there are children meshes that rotate around one of the object, that was created in 3ds Max. In order not to modify each of the colliders manually, 
        // we can do this thing: it moves the Parent Object a little, then it returns it to the initial position. This automatically changes all the colliders of rotating objects
        // (In The Unity Engine, if there are some rotations of object along some of the axes, CoordsXYZ variables become wrong. Look at CoordReader Script to know what I mean)
        public static void UpdateChildrenCoords(GameObject Parent)
        {
            Vector3 pos = Parent.transform.position;
            pos.z += 1;
            Parent.transform.position = pos;
            pos.z -= 1;
            Parent.transform.position = pos;
        }


        /* -------------- METHODS FOR DEALING WITH TRANSFORMS AND GAME OBJECTS -------------- */
        // gets one of the children of "Parent" object with the name, specified inside the "ChildrenName"
        public static GameObject GetChild(Transform Parent, string ChildName)
        {
            GameObject obj = null;
            if (Parent.gameObject.name == ChildName) //if parent object is equal to the required one, then return it
            {
                obj = Parent.gameObject;
                return obj;
            }

            foreach (Transform t in Parent)
            {
                obj = GetChild(t, ChildName);
                if (obj != null)
                    return obj;
            }
            return obj;
        }

        // overloaded - returns ButtonObj for a child, that is defined by their ButtonGroupName
        public static ButtonObjParams GetChild(Transform Parent, ButtonGroupType ChildButtonGroupType)
        {
            ButtonObjParams btnObjChild = null;
            ButtonCreator bObj = Parent.GetComponent<ButtonCreator>();
            if (bObj != null)
            {
                if (bObj.ButtonGroup == ChildButtonGroupType) //if parent object does have ButtonCreator Script that is a required one, then return it
                {
                    GeneralGameObject gObj = GeneralGameObject.GeneralObjectsList[Parent.gameObject];
                    btnObjChild = gObj.btnObj;
                    return btnObjChild;
                }

                foreach (Transform t in Parent)
                {
                    btnObjChild = GetChild(t, ChildButtonGroupType);
                    if (btnObjChild != null)
                        return btnObjChild;
                }
            }
            return btnObjChild;
        }


//        ------------------------ CALCULATING BOUNDS OF OBJECTS ----------------------------

        public static Bounds CalculatedBounds;
        private static bool bBoundsInitialized = false;
        private static Vector3 Min = new Vector2(Mathf.Infinity, Mathf.Infinity);
        private static Vector3 Max = new Vector2(-Mathf.Infinity, -Mathf.Infinity);

        public static Bounds CalculateBounds(Transform Parent)
        {
            Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
            bBoundsInitialized = false;
            CalculatedBounds = CalculateBoundsMain(Parent, bounds, Parent);
            return CalculatedBounds;
        }

        public static Bounds CalculateBoundsMain(Transform Parent, Bounds bounds, Transform MainParent)
        {
            MeshFilter mFilter = Parent.gameObject.GetComponent<MeshFilter>();
            if (mFilter != null)
                if (mFilter.mesh != null) //when we have some object (there is mesh that is attributed to it)
                {
                    Vector3[] vertices = mFilter.mesh.vertices;

                    if (!bBoundsInitialized)
                    {
                        bounds = new Bounds(MainParent.InverseTransformPoint(Parent.TransformPoint(vertices[0])), Vector3.zero); //initializing
                        bBoundsInitialized = true;
                    }

                    for (int i = 0; i < vertices.Length; i++)
                    {
                        Vector3 v_g = Parent.TransformPoint(vertices[i]); //coordinates in global stage
                        v_g = MainParent.InverseTransformPoint(v_g); //local coordinates according to the main parent frame of reference

                        //calculating min/max for every axis
                        bounds.Encapsulate(v_g); // bounds.Encapsulate actually WORKS in local coords...
                    }
                }

            foreach (Transform t in Parent)
            {
                bounds = CalculateBoundsMain(t, bounds, MainParent);
            }
            return bounds;
        }

        // Methods used for creating questions and answering objects, that have random coords (instead of going one after another)
        public static List<Vector3> CoordsRandomizer(List<Vector3> Coords)
        {
            List<Vector3> ListRandomized = new List<Vector3>();
            List<Vector3> ListCoords = new List<Vector3>();
            for (int i = 0; i < Coords.Count; i++)
                ListCoords.Add(Coords[i]);
            for (int i = 0; i < Coords.Count; i++)
            {
                int randomIndex = UnityEngine.Random.Range(0, ListCoords.Count);
                ListRandomized.Add(ListCoords[randomIndex]);
                ListCoords.RemoveAt(randomIndex);
            }
            return ListRandomized;
        }

    }
}
