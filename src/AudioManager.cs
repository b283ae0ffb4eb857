using UnityEngine;

/// <summary>
/// Plays the background music, the effects and the telephone sounds; clips load from
/// Resources/Sounds.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public AudioSource backgroundSource;
    public AudioSource effectSource;
    public AudioSource telephoneSource;

    void Awake ()
    {
        instance = this;
    }

    AudioClip LoadClip (string clipName)
    {
        return Resources.Load<AudioClip>("Sounds/" + clipName);
    }

    public void ChangeBackgroundSound (string clipName)
    {
        backgroundSource.clip = LoadClip(clipName);
        backgroundSource.loop = true;
        backgroundSource.Play();
    }

    public void PlayEffect (string clipName)
    {
        PlayEffect(clipName, false);
    }

    public void PlayEffect (string clipName, bool loop)
    {
        effectSource.clip = LoadClip(clipName);
        effectSource.loop = loop;
        effectSource.Play();
    }

    /// <summary>
    /// Plays one clip, picked at random, of a folder under Resources/Sounds.
    /// </summary>
    public void PlayEffectFromFolder (string folder)
    {
        AudioClip[] clips = Resources.LoadAll<AudioClip>("Sounds/" + folder);
        if (clips.Length > 0) {
            effectSource.clip = clips[Random.Range(0, clips.Length)];
            effectSource.loop = false;
            effectSource.Play();
        }
    }

    public void PlayTelephoneEffect (string clipName)
    {
        telephoneSource.clip = LoadClip(clipName);
        telephoneSource.Play();
    }
}
