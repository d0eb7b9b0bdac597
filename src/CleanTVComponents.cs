/*
 * When SysUtilsProxy.isTV is false, removes InputMTMenu, InputMTButton, ButtonSelectReaction and
 * ButtonToggleReaction components from this hierarchy, along with every object named "OnIt".
 * cleanInAwake chooses whether this runs in Awake or in Start, and it runs exactly once.
 */
using UnityEngine;

public class CleanTVComponents : MonoBehaviour {

    /// <summary>
    /// Leaving this false defers the cleanup to Start, after the Awake calls of the components
    /// being removed.
    /// </summary>
    public bool cleanInAwake;

    protected virtual void CleanComponents()
    {
        if (SysUtilsProxy.isTV)
            return;

        gameObject.ForComponentsInChildren<InputMTMenu>((component) =>
        {
            UnityEngine.Object.Destroy(component);
        });
        gameObject.ForComponentsInChildren<InputMTButton>((component) =>
        {
            UnityEngine.Object.Destroy(component);
        });
        gameObject.ForComponentsInChildren<ButtonSelectReaction>((component) =>
        {
            UnityEngine.Object.Destroy(component);
        });
        gameObject.ForComponentsInChildren<ButtonToggleReaction>((component) =>
        {
            UnityEngine.Object.Destroy(component);
        });
        gameObject.ForComponentsInChildren<Transform>(component =>
        {
            if (component.name == "OnIt")
                UnityEngine.Object.Destroy(component.gameObject);
        });
    }

    // Use this for initialization
    void Awake()
    {
        if (cleanInAwake)
            CleanComponents();
    }

    // Use this for initialization
    void Start()
    {
        if (!cleanInAwake)
            CleanComponents();
    }
}
