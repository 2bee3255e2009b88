// Stand-in for the Unity engine (UnityEngine): Input and Touch, with values a host may set.
namespace UnityEngine
{
    public class Input
    {
        private static Touch[] _touches = new Touch[0];

        // No touches unless a host sets them; the game reads them through touchCount and GetTouch.
        public static Touch[] touches
        {
            set { _touches = value; }
        }

        public static int touchCount
        {
            get { return _touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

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
