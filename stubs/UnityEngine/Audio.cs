// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip (state only, no sound).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        private float _volume = 1;
        [SerializeField]
        private float _pitch = 1;
        [SerializeField]
        private bool _mute;
        [SerializeField]
        private bool _loop;
        [SerializeField]
        private bool _playOnAwake = true;
        [SerializeField]
        private float _maxDistance = 500;
        [SerializeField]
        private AudioClip _clip;

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return _pitch; }
            set { _pitch = value; }
        }

        public bool mute
        {
            get { return _mute; }
            set { _mute = value; }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool playOnAwake
        {
            get { return _playOnAwake; }
            set { _playOnAwake = value; }
        }

        public float maxDistance
        {
            get { return _maxDistance; }
            set { _maxDistance = value; }
        }

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        // Playing from Play until Stop.
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Only sets the flag, which stays true until Stop even without loop, whereas Unity
            // clears isPlaying when a clip ends.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public sealed class AudioClip : Object
    {
    }
}
