using UnityEngine;

namespace Base
{
    /// <summary>
    /// Frames per second, measured over the last half second.
    /// </summary>
    public class Stats : MonoBehaviour
    {
        public float FPS;

        private int _frames;
        private float _elapsed;

        private void Update()
        {
            _frames++;
            _elapsed += Time.deltaTime;
            if (_elapsed >= 0.5f)
            {
                FPS = _frames / _elapsed;
                _frames = 0;
                _elapsed = 0f;
            }
        }
    }
}
