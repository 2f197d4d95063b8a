// Stand-in for Coffee UIEffect (ShinyEffectForUGUI) and the Coffee.UIEffects / Coffee.Softmask namespaces the game imports.
using UnityEngine;

namespace Coffee.UIExtensions
{
    // Keeps the shine state; there is no renderer to draw it.
    public class ShinyEffectForUGUI : MonoBehaviour
    {
        [SerializeField] private float m_Location;
        [SerializeField] private Material m_EffectMaterial;

        public float location
        {
            get => m_Location;
            set => m_Location = Mathf.Clamp01(value);
        }

        public Material effectMaterial => m_EffectMaterial;
    }
}

namespace Coffee.UIEffects { }
namespace Coffee.Softmask { }
