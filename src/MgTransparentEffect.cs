/*
 * Fades an object's renderers between transparent and opaque, optionally fading a second object
 * the opposite way. A fade starts from the Messenger event "AE_TransparentEffect" when the event's
 * string matches this object's name, or from a direct OnTransparent call; Update then steps the
 * alpha until it reaches or passes the end value. A request is ignored while a fade is running.
 * With autoZ the target is moved to the camera's z plus 0.5 while fading and returned to its first
 * z when a fade ends at zero alpha.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

[AddComponentMenu("Mage/Effects/Transparent")]
public class MgTransparentEffect : MonoBehaviour
{
    public float speed = 1.0f;
    public bool autoZ = false;
    public bool isApply = true;
    public GameObject targetEffect = null;
    public GameObject targetInvertedEffect = null;

    // Use this for initialization
    void Awake()
    {
        _noEffect = true;
        if (!targetEffect)
        {
            targetEffect = gameObject;
        }
        // Captured once, so every restore returns the target to its z at Awake.
        _origZ = targetEffect.transform.position.z;
        Messenger.AddListener<AnimationEvent>(_eventType, OnTransparent);
    }

    // Update is called once per frame
    void Update()
    {
        if (_noEffect)
        {
            return;
        }

        // Done once alpha reaches or passes the end in the direction of travel; the last frame
        // then snaps exactly to _endAlpha even if the step overshot.
        if (((_delta < 0) ? _endAlpha - _alpha : _alpha - _endAlpha) >= 0f)
        {
            SetTransparent(_endAlpha);
            _noEffect = true;
            if (autoZ && Mathf.Approximately(_endAlpha, 0f))
            {
                Vector3 pos = targetEffect.transform.position;
                pos.z = _origZ;
                targetEffect.transform.position = pos;
            }
        }
        else
        {
            SetTransparent(_alpha);
        }
        // Each Update adds the same fixed step, whatever the real length of that frame.
        _alpha += _delta;
    }

    void OnDestroy()
    {
        // Removal is skipped when Messenger's table has no entry for this event type.
        if (Messenger.eventTable.ContainsKey(_eventType))
        {
            Messenger.RemoveListener<AnimationEvent>(_eventType, OnTransparent);
        }
    }

    private void _SetTransparent(float alpha, GameObject target)
    {
        Renderer re = target.GetComponent<Renderer>();
        // GetComponentsInChildren includes the target itself, so its own renderer is set a second
        // time in the loop; reading .material gives each renderer its own material copy, so
        // objects sharing the material are not faded.
        Renderer[] res = target.GetComponentsInChildren<Renderer>();

        if (re != null && re.material != null && re.material.HasProperty("_Color"))
        {
            Color color = re.material.color;
            color.a = alpha;
            re.material.color = color;
        }

        if (res != null)
        {
            foreach (Renderer r in res)
            {
                if (r.material != null && r.material.HasProperty("_Color"))
                {
                    Color color = r.material.color;
                    color.a = alpha;
                    r.material.color = color;
                }
            }
        }
    }

    private void SetTransparent(float alpha)
    {
        if (targetEffect == null)
        {
            return;
        }

        _SetTransparent(alpha, targetEffect);
        if (targetInvertedEffect)
        {
            // The inverted target gets the complement: alpha 0.3 here sets 0.7 there.
            _SetTransparent(1.0f - alpha, targetInvertedEffect);
        }

    }

    public void OnTransparent(float alphaEnd, int frameCount)
    {
        if (!_noEffect)
        {
            return;
        }

        if (!isApply)
        {
            return;
        }

        // Zero or negative frame counts apply the end alpha at once, without starting a fade.
        if (frameCount <= 0)
        {
            SetTransparent(alphaEnd);
            if (autoZ && Mathf.Approximately(alphaEnd, 0f))
            {
                Vector3 pos = targetEffect.transform.position;
                pos.z = _origZ;
                targetEffect.transform.position = pos;
            }
            return;
        }

        if (autoZ)
        {
            Vector3 pos = targetEffect.transform.position;
            pos.z = Camera.main.transform.position.z + 0.5f;
            targetEffect.transform.position = pos;
        }

        _noEffect = false;
        // Example: 30 frames at speed 1 gives a 0.5 s duration; with fixedDeltaTime 0.02 the step
        // is 0.02/0.5 = 0.04, so a fade from 1 to 0 takes 25 Updates.
        _duration = frameCount / (speed * 60f);
        _endAlpha = alphaEnd;
        // The start is always the complement of the end: fading to 0 starts from 1, to 0.3 from
        // 0.7; an end of 0.5 finishes on the first Update.
        _startAlpha = 1f - _endAlpha;
        _alpha = _startAlpha;
        _delta = Time.fixedDeltaTime * speed / _duration;

        if (_startAlpha > _endAlpha)
        {
            _delta *= -1;
        }
    }

    public void OnTransparent(AnimationEvent ae)
    {
        // Only the object whose name equals stringParameter reacts; floatParameter is the end
        // alpha and intParameter the frame count.
        if (name != ae.stringParameter)
        {
            return;
        }

        OnTransparent(ae.floatParameter, ae.intParameter);
    }

    private float _duration = 0.0f;
    private float _delta = 0.0f;
    private float _startAlpha = 0.0f;
    private float _alpha = 0.0f;
    private float _origZ = 0.0f;
    private bool _noEffect = true;

    private float _endAlpha = 1.0f;

    private string _eventType = "AE_TransparentEffect";
}
