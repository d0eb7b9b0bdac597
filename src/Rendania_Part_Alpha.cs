/*
 * Fades the particle systems under controlGo on each "CircleComplete" message, then hides them and
 * shows them again after a delay. Awake records every system's starting alpha. AlphaMinus lowers
 * the alpha per message and, at the threshold, deactivates controlGo, restores the alphas and sets
 * _isHide. Update turns that flag into a single WaitBeforeShow coroutine, which reactivates the
 * objects and resets the count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Rendania_Part_Alpha : MonoBehaviour
{
    public float timeBeforeShow;
    public float circlesBeforeHide;
    public GameObject[] controlGo;

    private List<ParticleSystem> _goPartSyst = new List<ParticleSystem>();
    private List<float> _goAlphaStand = new List<float>();
    private bool _isHide;
    private int _countRound;

    void Awake()
    {
        Messenger.AddListener("CircleComplete", AlphaMinus);

        for(int i = 0; i < controlGo.Length; i++)
        {
            foreach(ParticleSystem tmp in controlGo[i].GetComponentsInChildren<ParticleSystem>())
            {
                _goPartSyst.Add(tmp);
            }
        }

        foreach(ParticleSystem tmp in _goPartSyst)
        {
            _goAlphaStand.Add(tmp.startColor.a);
        }
    }

    /// <summary>
    /// Each step subtracts the starting alpha divided by circlesBeforeHide. The hide check uses
    /// integer division: with circlesBeforeHide 3 it fires when _countRound reaches 6.
    /// </summary>
    void AlphaMinus()
    {
        _countRound++;

        for(int i = 0; i < _goPartSyst.Count; i++)
        {
            _goPartSyst[i].startColor = new Color(_goPartSyst[i].startColor.r, _goPartSyst[i].startColor.g, _goPartSyst[i].startColor.b, 
                                                _goPartSyst[i].startColor.a - (_goAlphaStand[i] / circlesBeforeHide));
        }

        if(_countRound / 2 == circlesBeforeHide)
        {
            for(int i = 0; i < controlGo.Length; i++)
            {
                controlGo[i].SetActive(false);
            }

            for(int i = 0; i < _goPartSyst.Count; i++)
            {
                _goPartSyst[i].startColor = new Color(_goPartSyst[i].startColor.r, _goPartSyst[i].startColor.g, _goPartSyst[i].startColor.b, 
                                                    _goAlphaStand[i]);
            }

            _isHide = true;
        }
    }

    IEnumerator WaitBeforeShow()
    {
        yield return new WaitForSeconds(timeBeforeShow);
        
        for(int i = 0; i < controlGo.Length; i++)
        {
            if(!controlGo[i].activeSelf) controlGo[i].SetActive(true);
        }
        
        _countRound = 0;
    }

    void Update()
    {
        if(!_isHide) return;

        _isHide = false;

        StartCoroutine(WaitBeforeShow());
    }

    /// <summary>
    /// Unsubscribes only while the message is still registered in Messenger's table.
    /// </summary>
    void OnDestroy()
    {
        if(Messenger.eventTable.ContainsKey("CircleComplete"))
            Messenger.RemoveListener("CircleComplete", AlphaMinus);
    }
}
