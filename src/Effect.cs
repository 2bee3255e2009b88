using UnityEngine;

/// <summary>
/// A switchable effect (e.g. tyre smoke on a wheel).
/// </summary>
public class Effect : MonoBehaviour
{
    private bool _playing;

    public bool IsPlaying
    {
        get { return _playing; }
    }

    public void Play()
    {
        _playing = true;
    }

    public void Stop()
    {
        _playing = false;
    }
}
