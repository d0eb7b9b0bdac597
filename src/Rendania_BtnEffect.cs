/*
 * Toggles a mesh between changeMat/changeMesh and its starting material and mesh every `seconds`
 * of real time. Awake caches the starting pair, and Update measures against realtimeSinceStartup,
 * so time scale does not change the rhythm.
 */
using UnityEngine;

public class Rendania_BtnEffect : MonoBehaviour
{
    public Material changeMat;
    public Mesh changeMesh;
    public float seconds;

    private Material _standMat;
    private Mesh _standMesh;

    private float _lastTime;
    private bool _isChange = true;

    void Awake()
    {
        _standMat = gameObject.GetComponent<MeshRenderer>().material;
        _standMesh = gameObject.GetComponent<MeshFilter>().mesh;
    }

    void Update()
    {
        Debug.Log("Time.realtimeSinceStartup = " + Time.realtimeSinceStartup);
        Debug.Log("_lastTime = " + _lastTime);
        Debug.Log("seconds = " + seconds);

        // _lastTime starts at 0, so the first swap comes once `seconds` have passed since startup;
        // every swap assigns a new Material copy.
        if((Time.realtimeSinceStartup - _lastTime) >= seconds)
        {
            Debug.Log("Change");

            _lastTime = Time.realtimeSinceStartup;

            if(_isChange)
            {
                gameObject.GetComponent<MeshRenderer>().material = new Material(changeMat); 
                gameObject.GetComponent<MeshFilter>().mesh = changeMesh;
                _isChange = false;
            }else
            {
                gameObject.GetComponent<MeshRenderer>().material = new Material(_standMat);
                gameObject.GetComponent<MeshFilter>().mesh = _standMesh;
                _isChange = true;
            }
        }
    }
}
