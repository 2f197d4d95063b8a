// Stand-in for Lean GUI (LeanButton, LeanToggle), Lean Pool (LeanPool) and the Lean Transition namespaces.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lean.Gui
{
    public class LeanButton : Selectable, IPointerClickHandler
    {
        public UnityEvent OnClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) OnClick.Invoke();
        }
    }

    public class LeanToggle : MonoBehaviour
    {
        [SerializeField] private bool on;
        // Turning on turns off the toggles beside it (under the same parent): one tab of a group at a time.
        [SerializeField] private bool turnOffSiblings;

        public UnityEvent OnOn = new UnityEvent();

        public bool On => on;

        public void TurnOn()
        {
            if (on) return;
            on = true;
            if (turnOffSiblings && transform.parent != null)
                foreach (Transform sibling in transform.parent)
                    if (sibling != transform) sibling.GetComponent<LeanToggle>()?.TurnOff();
            OnOn.Invoke();
        }

        public void TurnOff() => on = false;
    }
}

namespace Lean.Pool
{
    // Spawn reuses a despawned clone of the same prefab when one is kept, else instantiates;
    // Despawn deactivates the clone and keeps it for reuse (objects not from the pool are destroyed).
    public static class LeanPool
    {
        private static readonly Dictionary<GameObject, Stack<GameObject>> despawned = new Dictionary<GameObject, Stack<GameObject>>();
        private static readonly Dictionary<GameObject, GameObject> prefabOfClone = new Dictionary<GameObject, GameObject>();

        public static GameObject Spawn(GameObject prefab, Transform parent = null, bool worldPositionStays = false)
        {
            if (prefab == null)
            {
                Debug.LogError("Attempting to spawn a null prefab.");
                return null;
            }
            if (despawned.TryGetValue(prefab, out var stack))
            {
                while (stack.Count > 0)
                {
                    var clone = stack.Pop();
                    if (clone == null) continue;
                    clone.transform.SetParent(parent, worldPositionStays);
                    clone.SetActive(true);
                    return clone;
                }
            }
            var created = parent != null ? Object.Instantiate(prefab, parent, worldPositionStays) : Object.Instantiate(prefab);
            prefabOfClone[created] = prefab;
            return created;
        }

        public static void Despawn(GameObject clone, float delay = 0f)
        {
            if (clone == null) return;
            if (delay > 0f)
            {
                var remaining = delay;
                EngineLoop.Register(() =>
                {
                    remaining -= Time.deltaTime;
                    if (remaining > 0f) return true;
                    Despawn(clone);
                    return false;
                });
                return;
            }
            if (!prefabOfClone.TryGetValue(clone, out var prefab))
            {
                Debug.LogWarning($"You're attempting to despawn {clone.name}, but it wasn't spawned from a pool, so it will be destroyed instead.");
                Object.Destroy(clone);
                return;
            }
            if (!despawned.TryGetValue(prefab, out var stack)) despawned[prefab] = stack = new Stack<GameObject>();
            if (stack.Contains(clone)) return;
            clone.SetActive(false);
            stack.Push(clone);
        }
    }
}

namespace Lean.Transition { }
namespace Lean.Transition.Method { }

// `using LeanGUI;` in five game-result windows names no Lean namespace and they use nothing from it.
namespace LeanGUI { }
