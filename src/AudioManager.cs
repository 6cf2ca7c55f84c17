using UnityEngine;

/// <summary>
/// Plays the game's sounds on one source and the arena theme on another.
/// </summary>
public class AudioManager : MonoBehaviour
{
    #region Components
    public AudioSource _soundSource;
    public AudioSource _musicSource;
    #endregion

    #region Clips
    public AudioClip _timeLeftSound;
    public AudioClip _bombEndChronoSound;
    public AudioClip _startGameSound;
    public AudioClip _endOfGameSound;
    public AudioClip _goalSound;

    /* One theme per arena, in TerrainManager's index order */
    public AudioClip[] _mapThemes;
    public AudioClip _musicToPlay;
    #endregion

    public void PlaySound(AudioClip clip)
    {
        _soundSource.clip = clip;
        _soundSource.Play();
    }

    public void PlayMusic()
    {
        _musicSource.clip = _musicToPlay;
        _musicSource.Play();
    }

    public void StopMusic()
    {
        _musicSource.Stop();
    }
}
