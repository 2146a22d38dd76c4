using UnityEngine;

/// <summary>
/// Plays the game's sounds and music through its two audio sources.
/// </summary>
public class SoundManager : StaticInstance<SoundManager> {
    [SerializeField] private AudioSource _soundSource;
    [SerializeField] private AudioSource _musicSource;

    public AudioClip activateUnitAudio;
    public AudioClip battle1;
    public AudioClip battleSelect;
    public AudioClip credit;
    public AudioClip damageAudioClip;
    public AudioClip defeat;
    public AudioClip disarrayNoise;
    public AudioClip levelEditorMusic;
    public AudioClip moveEnemy;
    public AudioClip moveFriendly;
    public AudioClip ping;
    public AudioClip rattleshort;
    public AudioClip rattlesnake;
    public AudioClip victory;

    /// <summary>
    /// A one-shot sound; a null clip plays nothing.
    /// </summary>
    public void PlaySound(AudioClip clip) {
        if (clip == null) return;
        _soundSource.PlayOneShot(clip);
    }

    public void PlayMusic(AudioClip clip) {
        _musicSource.clip = clip;
        _musicSource.loop = true;
        _musicSource.Play();
    }

    public void StopMusic() {
        _musicSource.Stop();
    }

    public bool IsMusicPlaying() {
        return _musicSource.isPlaying;
    }
}
