/*
 * Loads the star prefab named after the requested size, places it at the given object's x and y
 * and 100 units beyond the main camera's z, and returns the loaded object.
 */
using UnityEngine;

public static class EffectsObj
{
    public enum EffectType { Stars };
    public enum StarSize { Small, Medium, Large };
    public static GameObject StarsObj(EffectsObj.StarSize Size, GameObject gObj)
    {
        GameObject gObjStar = Resources.Load("Stars/Prefabs/" + Size.ToString()) as GameObject;
        Vector3 CamPos = Camera.main.transform.position;
        CamPos.z += 100f;
        CamPos.x = gObj.transform.position.x;
        CamPos.y = gObj.transform.position.y;
        gObjStar.transform.position = CamPos;
        return gObjStar;
    }
}
