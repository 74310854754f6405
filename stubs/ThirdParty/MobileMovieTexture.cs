// Stand-in for MMT.MobileMovieTexture (third-party Unity movie player): stores its values, plays nothing.
using UnityEngine;

namespace MMT
{
    public class MobileMovieTexture : MonoBehaviour
    {
        public bool Pause;
        public double PlayPosition;
    }
}
