/*
 * Controls the AudioSources on this object and its children, fetched afresh on each call. An index
 * means a position in the current lookup and must be below its count.
 */
using UnityEngine;

/// <summary>
/// The AudioSources under this object, by index.
/// </summary>
public class AudioList : MonoBehaviour
{
    public void Play(int index)
    {
        GetComponentsInChildren<AudioSource>()[index].Play();
    }

    public void Stop(int index)
    {
        GetComponentsInChildren<AudioSource>()[index].Stop();
    }

    public void ToggleAllMute(bool mute)
    {
        // With no sources found the loop does nothing.
        AudioSource[] sources = GetComponentsInChildren<AudioSource>();
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i].mute = mute;
        }
    }

    public void SetAllVolume(float volume)
    {
        AudioSource[] sources = GetComponentsInChildren<AudioSource>();
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i].volume = volume;
        }
    }
}
