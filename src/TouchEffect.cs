/*
 * Makes a touch effect follow the finger, drawn by the camera this script sits on. Update creates
 * the effect on the first frame with a touch and moves it to the pointer while touches continue.
 * When touches stop, it hands the effect to a delayed destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TouchEffect : MonoBehaviour {
    public GameObject effectTouch;

    GameObject _touchGO;
    Camera _camera;

    void Start()
    {
        _camera = gameObject.GetComponent<Camera>();
    }

    void Update()
    {
        if(Input.touchCount > 0)
        {
            if(_touchGO)
            {
                Vector3 worldTouchPosition = _camera.ScreenToWorldPoint(Input.mousePosition);
                // The z value is fixed at 5, so the effect always sits at the same world depth.
                worldTouchPosition = new Vector3(worldTouchPosition.x, worldTouchPosition.y, 5);
                _touchGO.transform.position = worldTouchPosition;
            }
            else
            {
                CreateTouchGO();
            }
        }

        if(Input.touchCount <= 0 && _touchGO != null)
        {
            // Clearing _touchGO right away lets a new touch create a fresh effect while the old
            // one lingers for half a second.
            StartCoroutine(DestroyTouchGO(_touchGO, 0.5f));
            _touchGO = null;
        }
    }

    void CreateTouchGO()
    {
        // Matches the main camera's size and draws ten depth units above it. It also removes
        // TransparentFX from the main camera's culling mask, so only this camera renders that
        // layer.
        gameObject.GetComponent<Camera>().orthographicSize = Camera.main.orthographicSize;
        gameObject.GetComponent<Camera>().depth = Camera.main.depth + 10;
        Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("TransparentFX"));
        
        Vector3 worldTouchPosition = gameObject.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
        worldTouchPosition = new Vector3(worldTouchPosition.x, worldTouchPosition.y, 5);
        effectTouch.transform.position = worldTouchPosition;
        
        _touchGO = Instantiate(effectTouch);
        _touchGO.transform.parent = gameObject.transform;
        _touchGO.transform.position = worldTouchPosition;

        _touchGO.SetActive(true);
    }

    IEnumerator DestroyTouchGO(GameObject go, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Destroy(go);
        go = null;
    }
}
