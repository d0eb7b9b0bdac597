/*
 * Each frame, sets the particle start size to scalevalue while the parent's local x scale exceeds
 * 1, and otherwise to the size cached in Awake; the object needs a parent.
 */
using UnityEngine;

public class Rendania_Particle_Scale : MonoBehaviour {

    public int scalevalue;
    float _currentParticleScale;

    ParticleSystem _goParticleSystem;

    void Awake()
    {
        _goParticleSystem = gameObject.GetComponent<ParticleSystem>();
        _currentParticleScale = _goParticleSystem.startSize;
    }

    void Update ()
    {
        //If the parents scale is greater than 1
        if (transform.parent.localScale.x > 1)
        {
            //The particle size will be the set scale vlaue
            _goParticleSystem.startSize = scalevalue;
        }
        else //Else, the particle size will be default
        {
            _goParticleSystem.startSize = _currentParticleScale;
        }
    }
}
