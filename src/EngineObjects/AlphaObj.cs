using UnityEngine;
using System.Collections.Generic;

namespace EngineObjects
{
    public class AlphaObj
    {
        public float direction = 1.0f;
        public float TimeScale = 1f;
        public bool bDeleteWhenFinish = true;
        public string name;

    	private bool bDeleteMeansDestroy = true;



    	// Static Fields
        public static List<AlphaObj> AlphaObjects;
        public static bool bNullObjMet;
        public static bool bAlphaObjects;
        public static float FadingScreenDistFromCamera = 10f; // fading screen object obligatorily has z-coordinate that is less than camera's one, to be seen...
        
    	// public Instance Fields
        public GameObject gObj;
        public float FinalAlpha;
        public float OrigAlpha;
        public float timer;
        public float shift;
        public bool bAlphaChanging;
        public bool bBadObject;
        

        
    	// Methods

    	// constructor
        public AlphaObj(GameObject _gObj, float _FinalAlpha, bool _bDeleteWhenFinish = true, float _TimeScale = 1f, bool bApplyToChildren = true, bool _bDeleteMeansDestroy = true)
        {
            // means we have object that we don't want to change alpha
            if (_gObj == null)
                return;

            if (AlphaObjects == null)
                AlphaObjects = new List<AlphaObj>();

            bool bSharedMatHasColor = false;

            gObj = _gObj;
            if (gObj.GetComponent<Renderer>() != null &&
                gObj.GetComponent<Renderer>().sharedMaterial != null &&
                gObj.GetComponent<Renderer>().sharedMaterial.HasProperty("_Color"))
                bSharedMatHasColor = true;

            if (bSharedMatHasColor)
            {
    			gObj.GetComponent<Renderer>().enabled = true;

                name = _gObj.name;

                OrigAlpha = gObj.GetComponent<Renderer>().sharedMaterial.color.a;

                bDeleteWhenFinish = _bDeleteWhenFinish;

    			bDeleteMeansDestroy = _bDeleteMeansDestroy;

                TimeScale = _TimeScale;

                if (TimeScale <= 0)
                    TimeScale = 0.000001f;

                FinalAlpha = _FinalAlpha;
                bAlphaChanging = true;
                timer = 0;
                shift = FinalAlpha - OrigAlpha;


                //This is for deleting in case we don't need alpha object anymore - e.g. in case we exited the level, or reloaded it
                GeneralGameObject gObject = null;
                if (GeneralGameObject.GeneralObjectsList.ContainsKey(this.gObj))
                {
                    gObject = GeneralGameObject.GeneralObjectsList[this.gObj];
                    gObject.aObj = this;
                }
                else
                {
                	gObject = new GeneralGameObject(this);
                	gObject.gObj = this.gObj;
                }

                AlphaObjects.Add(this);
            }

            if (bApplyToChildren)
            {
                Transform t = gObj.transform;
                foreach (Transform t1 in t)
                {
                    AlphaObj alpObj = new AlphaObj(t1.gameObject, _FinalAlpha, _bDeleteWhenFinish, _TimeScale, bApplyToChildren, _bDeleteMeansDestroy);
                }
            }
        }

        // classic constructor
        public static AlphaObj CreateAlphaObj(GameObject _gObj, float _FinalAlpha, bool _bDeleteWhenFinish = true, float _TimeScale = 1f, bool bApplyToChildren = true, bool _bDeleteMeansDestroy = true)
        {
            AlphaObj AlphaObject = new AlphaObj(_gObj, _FinalAlpha, _bDeleteWhenFinish, _TimeScale, bApplyToChildren, _bDeleteMeansDestroy);
            return AlphaObject;
        }
        
        // Alpha change without linear interpolation (only instant)
        public static void SetAlpha(GameObject wObj, float _Alpha, bool bApplyToChildren = true)
        {
            // means we have object that we don't want to change alpha
            if (wObj == null)
                return;

            bool bSharedMatHasColor = false;

            if (wObj.GetComponent<Renderer>() != null &&
                wObj.GetComponent<Renderer>().sharedMaterial != null &&
                wObj.GetComponent<Renderer>().sharedMaterial.HasProperty("_Color"))
                bSharedMatHasColor = true;

            if (bSharedMatHasColor)
            {
    			wObj.GetComponent<Renderer>().enabled = true;

                Color c = wObj.GetComponent<Renderer>().sharedMaterial.color;
                c.a = _Alpha;
                wObj.GetComponent<Renderer>().sharedMaterial.color = c;
            }

            if (bApplyToChildren)
            {
                Transform t = wObj.transform;
                foreach (Transform t1 in t)
                {
                    SetAlpha(t1.gameObject, _Alpha, bApplyToChildren);
                }
            }
        }

        public void Initialize()
        {
            bNullObjMet = false;
        }

        // deletes AlphaObject
		public static void Delete(AlphaObj aObj, bool bDestroy = true)
        {
            bool bDestroyChildren = true;

            if (aObj == null)
                return;

            // means we hae some bad GameObject or have deleted it
            if (aObj.gObj == null)
                return;

            if (GeneralGameObject.GeneralObjectsList.ContainsKey(aObj.gObj))
            {
                GeneralGameObject GameObjToDelete = GeneralGameObject.GeneralObjectsList[aObj.gObj];

                // delete GeneralGameObject that refers to the AlphaObj that is being deleted
                GeneralGameObject.Delete(GameObjToDelete);

                if (bDestroy)
                {
                   if (bDestroyChildren)
                        DeleteChildren(aObj.gObj.transform);
                    GameObject.Destroy(aObj.gObj);
                }
            }
        }

        // Deletes all the children of Parent
		private static void DeleteChildren(Transform Parent)
        {
            foreach (Transform t in Parent)
            {
                DeleteChildren(t);
            }

    		GameObject.Destroy(Parent.gameObject);

        }

        // Changes Alpha of a particular object during time, which is equal to (AlphaObject.TimeScale * 1 seconds)
        public static void ChangeAlpha()
        {
            if (AlphaObjects == null)
                return;

            for (int i = AlphaObjects.Count - 1; i >= 0; i--)
            {
                // getting corresponding AlphaObj
                AlphaObj CurObj = AlphaObjects[i];

                if (CurObj.gObj == null)
                {
                    CurObj.bBadObject = true;
                    CurObj.timer = 1f;
                    bNullObjMet = true;
                    CurObj.bBadObject = true;
                    AlphaObjects.RemoveAt(i);
                    continue;
                }
                else if (!CurObj.bBadObject)
                {
                    float Dt = CommonVariables.TimeDelta / CurObj.TimeScale;

                    CurObj.timer += Dt;

                    // Quite a frequent querying of GetComponent and .material have turned out to be a bit of the way of slowing down the performance...
                    Color c = CurObj.gObj.GetComponent<Renderer>().material.color;

                    float a = c.a;

                    a += Dt*CurObj.shift;

                    c.a = a;

                    CurObj.gObj.GetComponent<Renderer>().material.color = c;
                }

                // when finished all the alpha and all the delees
                if (CurObj.timer >= 1f)
                {

                    Color c = CurObj.gObj.GetComponent<Renderer>().material.color;
                    c.a = CurObj.FinalAlpha;
                    CurObj.gObj.GetComponent<Renderer>().material.color = c;

                    CurObj.bAlphaChanging = false;
                    int index = AlphaObjects.IndexOf(CurObj);
                    AlphaObjects.RemoveAt(index);

                    // deleting object from the scene, if we need thisk
                    if (CurObj.bDeleteWhenFinish)
                    {
                        Delete(CurObj, CurObj.bDeleteMeansDestroy);
                        
                    }
                }
            }
        }

        public static GameObject CreateFadingScreen(Color _Color, Texture ScreenTexture, GameObject Parent, bool bFromZeroToOne = true, float _TimeScale = 1f, bool bDeleteWhenFinish = false, float z = Mathf.Infinity) 
        {
            AlphaObj aObj = null;

            // fading screen size is 2.1*(orthographyc size), to be sure it covers all the screen :)  [assumed that it will be created as a child of Main Camera object]
            float GreatestSize = 2.1f*Camera.main.orthographicSize;
            float ShortestSize = GreatestSize*Camera.main.aspect;
            Rect FadeScreenRect = new Rect(0,0, ShortestSize, GreatestSize); 

            GameObject FadingScreen = IM_MeshUtils.Sprite(FadeScreenRect, false);
            Shader a = Shader.Find("Unlit/AlphaSelfIllumWithFade");
            FadingScreen.GetComponent<Renderer>().material = new Material(a);
            FadingScreen.GetComponent<Renderer>().sharedMaterial.mainTexture = ScreenTexture;
            FadingScreen.GetComponent<Renderer>().sharedMaterial.color = _Color;
            FadingScreen.transform.parent = Parent.transform;
            FadingScreen.transform.localPosition = new Vector3(-FadeScreenRect.width/2, -FadeScreenRect.height/2, FadingScreenDistFromCamera); //distance between Camera and Fading Screen 

            Vector3 pos = FadingScreen.transform.position;
            if (z != Mathf.Infinity)
            {
                pos.z = z;
                FadingScreen.transform.position = pos;
            }

            // adding box collider to screen to avoid passing other clicks to any objects, that are hidden behind it...
            FadingScreen.AddComponent<BoxCollider>();
            BoxCollider box = FadingScreen.GetComponent<BoxCollider>();

            if (box)
                box.enabled = true;

            if (_TimeScale > 0f)
            {
                float f = 0f;
                if (bFromZeroToOne) 
                    f = 1f;
                aObj = new AlphaObj(FadingScreen, f, bDeleteWhenFinish, _TimeScale);
            }

            return FadingScreen;
        }

    }


}
