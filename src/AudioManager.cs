using UnityEngine;

/// <summary>
/// Plays the game's clips by name through this object's AudioSource.
/// </summary>
public class AudioManager : MonoBehaviour {

    public static AudioManager Instance;

    public AudioClip[] clips;

    void Awake () {
        Instance = this;
    }

    public void Play (string clipName) {
        AudioSource source = GetComponent<AudioSource>();
        foreach (AudioClip clip in clips) {
            if (clip.name == clipName) {
                source.clip = clip;
                source.Play();
            }
        }
    }
}
