/*
 * Singleton that loads the saved music volume on Awake and plays its clips in turn.
 */
using UnityEngine;

public class MusicManager : Singleton<MusicManager>
{
    public static float volume = 1f;
    public AudioSource audioSource;
    public AudioClip[] clips;
    private int clipIndex = -1;

    public override void Awake()
    {
        base.Awake();
        volume = SoundManager.LoadVolume("musicVolume");
        audioSource.volume = volume;
    }

    public void PlayNextClip()
    {
        // The index starts at -1, so the first call plays clip 0; after the last clip it wraps
        // back to 0.
        clipIndex = (clipIndex + 1) % clips.Length;
        PlayClip(clips[clipIndex]);
    }

    public void PlayClip(AudioClip clip)
    {
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();
    }
}
