/*
 * Keeps one persistent manager that spawns floating text from an object pool in response to global
 * events. A later duplicate destroys itself in Awake, and only the registered instance
 * unsubscribes and clears the pool in OnDestroy. The pool is created in Start, so Start must run
 * before any text is emitted or cleared.
 */
using CombatSystem;
using ObjectPool;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class TextFloatManager : MonoBehaviour
    {
        [SerializeField]
        protected TextFloater textFloaterPrefab;

        [SerializeField]
        protected Transform textHolder;

        protected ObjectPooler textPool;

        public static TextFloatManager Instance { get; private set; }

        protected virtual void Awake()
        {
            if (Instance != null)
            {
                GameObject.Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
            APIEventManager.Dispatcher.RegisterListener(EventID.TriggerFloatText, OnTriggerFloatText);
            APIEventManager.Dispatcher.RegisterListener(EventID.TriggerClearAllFloatText, OnClearAllFloatText);
        }

        protected virtual void OnDestroy()
        {
            if (Instance != this)
                return;

            APIEventManager.Dispatcher.RemoveListener(EventID.TriggerFloatText, OnTriggerFloatText);
            APIEventManager.Dispatcher.RemoveListener(EventID.TriggerClearAllFloatText, OnClearAllFloatText);
            ClearTexts();
        }

        protected virtual void Start()
        {
            textPool = new ObjectPooler(textFloaterPrefab, CreateTextFloater);
        }

        protected virtual IPoolableObject CreateTextFloater()
        {
            var textFloater = Instantiate(textFloaterPrefab, textHolder);
            // Each new instance is released before it is returned, so it starts in the same state
            // as an unused pooled floater.
            textFloater.Release();
            return textFloater;
        }

        public void ClearTexts()
        {
            // Active floaters are released before the pool is cleared, so no live text is left
            // outside the emptied pool.
            textPool.ReleaseAll();
            textPool.ClearPool();
        }

        protected virtual void OnTriggerFloatText(object obj)
        {
            var data = (FloatTextTriggerData)obj;
            EmitText(data);
        }

        public void EmitText(FloatTextTriggerData data)
        {
            var textFloater = textPool.GetObject() as TextFloater;
            // Text appears one unit above the given point; for example, a hit at (2,0,5) shows
            // text at (2,1,5).
            textFloater.Init(data.position + Vector3.up, Quaternion.identity, null);
            textFloater.SetData(data.content, data.color);
        }

        protected virtual void OnClearAllFloatText(object obj)
        {
            // Unlike ClearTexts, this only releases floaters and keeps them pooled for reuse.
            textPool.ReleaseAll();
        }
    }

    public class FloatTextTriggerData
    {
        public Vector3 position;
        public string content;
        public Color color;

        public FloatTextTriggerData(Vector3 position, string content, Color color)
        {
            this.position = position;
            this.content = content;
            this.color = color;
        }
    }
}
