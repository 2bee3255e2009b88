// Stand-in for the Unity engine (UnityEngine): Input and Touch, with values a host may set.
namespace UnityEngine
{
    public class Input
    {
        private static Touch[] _touches = new Touch[0];

        // No touches unless a host sets them.
        public static Touch[] touches { get => (Touch[])_touches.Clone(); set => _touches = (Touch[])value.Clone(); }
        public static int touchCount => _touches.Length;
        public static Touch GetTouch(int index) => _touches[index];
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }

        internal static void Reset()
        {
            _touches = new Touch[0];
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }
}
