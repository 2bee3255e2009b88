// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): components that render nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class DepthOfField : MonoBehaviour
    {
    }

    public class ColorCorrectionCurves : MonoBehaviour
    {
    }

    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
    }

    public class Antialiasing : MonoBehaviour
    {
    }

    public class BloomOptimized : MonoBehaviour
    {
    }
}
