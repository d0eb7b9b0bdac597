/*
 * Initialize only resets the start menu's interface-listener flag to false.
 */
using UnityEngine;
using EngineObjects;

public class ProjectInitializer : MonoBehaviour
{
    public static void Initialize()
    {
        ButtonReactions_Menu_Start.interfaceListenerInitialized = false;
    }
}
