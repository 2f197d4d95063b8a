// Stand-in for the Magnetic Scroll View asset's MagneticScrollRect (a scroll rect whose items sit under its viewport).
using UnityEngine;

namespace MagneticScrollView
{
    public class MagneticScrollRect : MonoBehaviour
    {
        public RectTransform viewport;
    }
}
