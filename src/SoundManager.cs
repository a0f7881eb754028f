using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
    public static float volume = 1f;
    public AudioSource audioSource;

    public override void Awake()
    {
        base.Awake();
        volume = LoadVolume("soundVolume");
    }

    /// <summary>
    /// An unset volume is stored as 1, so a first visit to the options screen does not save -0.01.
    /// </summary>
    public static float LoadVolume(string key)
    {
        if (!SaveManager.HasKey(key))
        {
            SaveManager.SetFloat(key, 1f);
        }
        return SaveManager.GetFloat(key);
    }

    public void PlaySound(string name)
    {
        audioSource.clip = Resources.Load<AudioClip>(name);
        audioSource.volume = volume;
        audioSource.Play();
    }
}
