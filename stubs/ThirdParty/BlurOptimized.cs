// Stand-in for UnityStandardAssets.ImageEffects.BlurOptimized (Unity standard assets image effect):
// a component whose enabled flag is stored; draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}
