/*
 * Pauses the AudioSource on this object while the active scene's build index differs from
 * foneAudioLevel, and resumes it on returning to that scene. Update polls every frame, and
 * _statePause makes each transition act once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Пауза фоновой музыки на определенном уровне
/// </summary>
public class RestartFonAudio : MonoBehaviour
{
    public int foneAudioLevel = 1;

    AudioSource _audio;
    bool _statePause;
    bool _statePrevPlaying;
    Scene _activeScene;

    void Awake()
    {
        _audio = GetComponent<AudioSource>();
        _statePause = false;
        _statePrevPlaying = false;
    }

    void Update()
    {
        if (_audio == null)
        {
            _audio = GetComponent<AudioSource>();
            return;
        }

        _activeScene = SceneManager.GetActiveScene();
        if (!_statePause && foneAudioLevel != _activeScene.buildIndex)
        {
            _statePause = true;
            // Remembers whether the track was playing at the time of the pause; if it was already
            // stopped, returning to the scene will not start it.
            _statePrevPlaying = _audio.isPlaying;
            _audio.Pause();
        }
        else if(_statePause && foneAudioLevel == _activeScene.buildIndex)
        {
            _statePause = false;
            if (_statePrevPlaying)
                _audio.Play();
        }
    }
}
