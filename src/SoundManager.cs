/*
 * Plays a clip once at a point, except game sounds while the last-awakened SoundManager has them
 * muted. With no instance, every clip plays.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public enum SoundType
    {
        GameSound
    }

    public static SoundManager instance;

    public bool GameSoundMuted;

    void Awake()
    {
        instance = this;
    }

    public static void PlaySoundAtPosition(AudioClip clip, Vector3 point, SoundType type, float volume = 1)
    {
        if (type == SoundType.GameSound && instance != null && instance.GameSoundMuted)
        {
            return;
        }
        AudioSource.PlayClipAtPoint(clip, point, volume);
    }
}
