/*
 * Gives a navigable menu item its screen-space rectangle and the rules for which items a keyboard
 * or pad move may reach from it. CalcBounds walks the item's renderer hierarchy and projects each
 * enabled renderer's world box through a camera into screen coordinates. It merges the results
 * into the bounds field, which the input system reads when picking the next item and when placing
 * the emulated mouse. CanConnect and GetTransition restrict or override moves, and Menu finds the
 * owning menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InputMTButton : MonoBehaviour {
    public string ButtonName;
    public bool ReactToSelection;
    public bool Selectable = true;
    public bool ReactToDefault = true;
    public Camera OwnerCamera;
    public GameObject BoundsObject;
    /// <summary>
    /// A null or empty list lets a horizontal move reach any item; otherwise only listed objects
    /// connect.
    /// </summary>
    public List<GameObject> HorizontalConnections;
    public List<GameObject> VerticalConnections;
    /// <summary>
    /// Explicit move targets that GetTransition returns ahead of any geometric search.
    /// </summary>
    public GameObject TransitionLeft;
    public GameObject TransitionRight;
    public GameObject TransitionUp;
    public GameObject TransitionDown;

    /// <summary>
    /// Screen-space box: x and y in pixels, z the camera depth range of the projected corners.
    /// </summary>
    [HideInInspector]
    public Bounds bounds;

    /// <summary>
    /// Items with this false are skipped when a neighbour is searched for.
    /// </summary>
    public bool bounds_initialized {get; private set;}

    public bool CalcBounds() {
        // Init
        bounds = ProjectBounds(new Bounds(transform.position, Vector3.zero), OwnerCamera);
        // bounds was just seeded with the projected pivot, so an item without renderers still has
        // a point box. init stays false, so the first renderer found replaces this seed instead of
        // merging with it.
        bool init = false;
        Transform root_tfm = BoundsObject ? BoundsObject.transform : transform;
        CalcBounds(root_tfm, ref bounds, ref init, OwnerCamera);
        bounds_initialized = init;
        return bounds_initialized;
    }
    
    static public Bounds CalcBounds(GameObject obj) {
        if(!obj) {
            return new Bounds();
        }
        Transform root_tfm = obj.transform;
        // Init
        Bounds bounds = ProjectBounds(new Bounds(root_tfm.position, Vector3.zero));
        bool init = false;
        CalcBounds(root_tfm, ref bounds, ref init);
        return bounds;
    }
    
    /// <summary>
    /// Depth-first walk: an inactive object stops its whole subtree, while a disabled renderer only
    /// skips its own box.
    /// </summary>
    static void CalcBounds(Transform tfm, ref Bounds bounds, ref bool init, Camera cam = null) {
        // skip if inactive (ignores children as well)
        if(!tfm.gameObject.activeSelf) {
            return;
        }
        
        // bounds
        Renderer renderer = tfm.GetComponent<Renderer>();
        if(renderer && renderer.enabled) {
            UpdateBounds(ref bounds, ref init, ProjectBounds(renderer.bounds, cam));
        }
        
        // child bounds
        foreach(Transform child in tfm) {
            CalcBounds(child, ref bounds, ref init, cam);
        }
    }
    
    /// <summary>
    /// Projects the eight corners with WorldToScreenPoint and returns the box around them, so
    /// perspective is respected. With no camera given and no Camera.main, the world box is returned
    /// unprojected.
    /// </summary>
    static Bounds ProjectBounds(Bounds bounds, Camera cam = null) {
        // use main if unassigned
        if(!cam) {
            cam = Camera.main;
        }
        // abort if camera not found
        if(!cam) {
            return bounds;
        }
        
        Vector3 center = bounds.center;
        Vector3 extent = bounds.extents;
        
        bool first = false;
        for(int z = -1; z <= 1; z += 2)
            for(int y = -1; y <= 1; y += 2)
                for(int x = -1; x <= 1; x += 2) {
                    Vector3 pt = new Vector3(center.x + extent.x * x, center.y + extent.y * y, center.z + extent.z * z);
                    pt = cam.WorldToScreenPoint(pt);
                    if(!first) {
                        bounds = new Bounds(pt, Vector3.zero);
                        first = true;
                    } else {
                        bounds.Encapsulate(pt);
                    }
                }
        return bounds;
    }
    
    /// <summary>
    /// The first box taken is copied, and later ones are encapsulated.
    /// </summary>
    static void UpdateBounds(ref Bounds bounds, ref bool init, Bounds sub_bounds) {
        if(!init) {
            bounds = sub_bounds;
            init = true;
        } else {
            bounds.Encapsulate(sub_bounds);
        }
    }

    /// <summary>
    /// Folds this button's fresh bounds into a caller's running total only if it has a renderer.
    /// </summary>
    public void UpdateBounds(ref Bounds bounds, ref bool init) {
        // Update
        if(CalcBounds()) {
            // Encapsulate
            UpdateBounds(ref bounds, ref init, this.bounds);
        }
    }

    /// <summary>
    /// A null other counts as connected. Only the pressed axes are tested, so with goX and goY both
    /// false any non-null other fails.
    /// </summary>
    public bool CanConnect(GameObject other, bool goX, bool goY) {
        // No object, like as a hit of a solid.
        if(!other) {
            return true;
        }
        
        bool goConnectX = goX && CanConnect(other, HorizontalConnections);
        bool goConnectY = goY && CanConnect(other, VerticalConnections);
        
        // 少なくとも片方方向があればつながっていると判定する
        return goConnectX || goConnectY;
    }
    
    bool CanConnect(GameObject other, List<GameObject> connections) {
        // No route - Always can go.
        if(connections == null || connections.Count == 0) {
            return true;
        }
        
        // 指定したオブジェクトがリストに含まれていればつながっていると判断する
        return connections.Contains(other);
    }

    /// <summary>
    /// Horizontal wins over vertical: moveX=-1 with moveY=1 returns TransitionLeft. Negative y
    /// means down, and (0,0) returns null.
    /// </summary>
    public GameObject GetTransition(int moveX, int moveY) {
        if(moveX < 0) {
            return TransitionLeft;
        }
        if(moveX > 0) {
            return TransitionRight;
        }
        if(moveY < 0) {
            return TransitionDown;
        }
        if(moveY > 0) {
            return TransitionUp;
        }
        return null;
    }

    // The owned Menu.
    public InputMTMenu Menu {
        // Searches this object first, then each parent, and returns null past the root.
        get {
            for(Transform t = transform; t; t = t.parent) {
                var menu = t.GetComponent<InputMTMenu>();
                if(menu) {
                    return menu;
                }
            }
            return null;
        }
    }
}
