/*
 * Plays UI click sounds through one shared cached AudioSource and other clips through per-call
 * sources. Click sets up the shared source on first use, either from a passed object or by finding
 * or creating a persistent object that loads the click clip from Resources at the path in
 * AppSettings. The source stays cached in a static field until ResetAudioClick clears it, so the
 * next Click sets it up again. Play puts an AudioSource on a given object or on a new child of the
 * main camera, and can schedule that object's destruction.
 */
using UnityEngine;

public static class MgAudioHelper
{
    const string defAudioObjectName = "_auto_AudioClick";

    /// <summary>
    /// Null until the first Click or InitAudioClick, and again after ResetAudioClick.
    /// </summary>
    static private AudioSource _audioSourceClick = null;
    static private bool _InitAudioClick(string audioObjectName= defAudioObjectName, string audioClip="")
    {
        if (string.IsNullOrEmpty(audioClip))
        {
            audioClip = AppSettings.instance.ui.uriClick; ;
        }

        // Finding by name lets a later init reuse the configured object, which DontDestroyOnLoad
        // keeps across scenes, instead of creating a duplicate; if the found object has no
        // AudioSource, init reports false.
        GameObject audioSingletonsClick = GameObject.Find(audioObjectName);
        if (audioSingletonsClick == null)
        {
            audioSingletonsClick = new GameObject(audioObjectName, typeof(AudioSource));
            UnityEngine.Object.DontDestroyOnLoad(audioSingletonsClick);
            _audioSourceClick = audioSingletonsClick.GetComponent<AudioSource>();
            _audioSourceClick.playOnAwake = false;
            _audioSourceClick.rolloffMode = AudioRolloffMode.Custom;
            _audioSourceClick.maxDistance = 1000000.0f;
            _audioSourceClick.clip = (AudioClip)Resources.Load(audioClip);
        }
        else
        {
            _audioSourceClick = audioSingletonsClick.GetComponent<AudioSource>();
        }

        return null != _audioSourceClick;
    }

    static public bool InitAudioClick(GameObject audioObject)
    {
        // Unity's bool check also treats a destroyed object as missing; a passed object without an
        // AudioSource leaves the cache null and the method returns false.
        if (audioObject)
        {
            _audioSourceClick = audioObject.GetComponent<AudioSource>();
        }
        else
        {
            _InitAudioClick();
        }

        return null != _audioSourceClick;
    }

    static public void ResetAudioClick()
    {
        _audioSourceClick = null;
    }

    static public void Click(float volume=1.0f, GameObject audioObject = null)
    {
        bool canUsePlay= true;
        // This also catches a cached source whose object has been destroyed.
        if (!_audioSourceClick)
        {
            // When setup fails nothing plays now, and the next Click tries again.
            canUsePlay = InitAudioClick(audioObject);
        }

        if (canUsePlay)
        {
            _audioSourceClick.volume = volume;
            _audioSourceClick.Play();
        }
    }

    static public AudioSource Play(AudioClip clip, float volume=1.0f, bool loop = false, float speed = 1.0f, bool autoDestroy = true, GameObject audioObject = null, float maxDistance= 1000000.0f)
    {
        if (null == clip)
        {
            return null;
        }

        // With no main camera, nothing is created and null is returned.
        if (!audioObject)
        {
            Camera mainCam = Camera.main;
            if (null == mainCam)
            {
                return null;
            }

            audioObject = new GameObject("_auto_audio_" + clip.name);
            audioObject.transform.parent = mainCam.transform;
            audioObject.transform.localPosition = Vector3.zero;
            audioObject.transform.localScale = Vector3.one;
            audioObject.transform.localRotation = Quaternion.identity;
        }

        AudioSource audioSourceComponent = audioObject.GetComponent<AudioSource>();
        if (null == audioSourceComponent)
        {
            audioObject.AddComponent<AudioSource>();
            audioSourceComponent = audioObject.GetComponent<AudioSource>();
            audioSourceComponent.playOnAwake = false;
            audioSourceComponent.rolloffMode = AudioRolloffMode.Custom;
            audioSourceComponent.maxDistance = maxDistance;
        }

        audioSourceComponent.clip= clip;
        audioSourceComponent.volume = volume;
        // Pitch also scales playback speed, so the playing time is divided by it: a 2 s clip at
        // speed 2 lasts 1 s, and with the 0.2 s padding the object is destroyed after 1.2 s.
        float life = clip.length / speed;
        audioSourceComponent.loop = loop;
        audioSourceComponent.pitch = speed;

        // This destroys the whole object, including one the caller passed in, and stops a looping
        // clip after one pass.
        if (autoDestroy)
        {
            MonoBehaviour.Destroy(audioObject, life + AppConfig.timeWaitFinishing);
        }

        audioSourceComponent.Play();

        // The source is returned so the caller can stop or adjust it.
        return audioSourceComponent;
    }
};
