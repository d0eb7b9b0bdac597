/*
 * Applies the inspector scale values once on Start and calls ButtonsGroup.UnlockAllGroups when the
 * object is destroyed.
 */
using EngineObjects;
using UnityEngine;
public class Rendania_CrossScale : MonoBehaviour {
    public float localScaleX;
    public float localScaleY;
    public float localScaleZ;

    void Start()
    {
        gameObject.transform.localScale = new Vector3(localScaleX, localScaleY, localScaleZ);
    }

    void OnDestroy()
    {
        ButtonsGroup.UnlockAllGroups();
    }
}
