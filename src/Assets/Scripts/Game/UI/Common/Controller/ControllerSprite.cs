using Game.Defines;
using Game.Runtime;
using Helper.Singleton;
using UnityEngine;

namespace Game.UI {
    /// The icons the UI shows for stats and resources, set on the scene's instance.
    public class ControllerSprite : Singleton<ControllerSprite> {
        [SerializeField] private GenericDictionary<StatType, Sprite> statIcons;
        [SerializeField] private GenericDictionary<ResourceType, Sprite> resourceIcons;

        public Sprite GetStatIcon (StatType type) {
            return statIcons != null && statIcons.TryGetValue (type, out var sprite) ? sprite : null;
        }

        public Sprite GetResourceIcon (ResourceType type) {
            return resourceIcons != null && resourceIcons.TryGetValue (type, out var sprite) ? sprite : null;
        }
    }
}
