/*
 * Spawns floating texts from a pool of TextFloater instances. Start builds the pool with
 * CreateTextFloater as its factory. Each EmitAText call takes a floater, places it, and calls
 * SetData, which starts the floater's animation; the floater hands itself back to the pool when
 * the animation ends. ClearTexts empties the pool.
 */
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class FloatTextEmitter : MonoBehaviour
    {
        [SerializeField]
        private TextFloater textFloaterPrefab;

        [SerializeField]
        private Transform textHolder;

        [SerializeField]
        private int numberOfTexts;

        private ObjectPooler textPooler;

        private void Start()
        {
            textPooler = new ObjectPooler(textFloaterPrefab, CreateTextFloater, numberOfTexts, false);
        }

        private IPoolableObject CreateTextFloater()
        {
            TextFloater textFloater = Instantiate(textFloaterPrefab, textHolder);
            // New instances are deactivated at once, so they stay hidden until Init turns them on.
            textFloater.Release();
            return textFloater;
        }

        public virtual void EmitAText(string text, Color color, Vector3 position)
        {
            TextFloater textFloater = textPooler.GetObject() as TextFloater;
            // A null result (the pool gives nothing, or the object is not a TextFloater) means
            // this text is dropped silently.
            if (textFloater == null)
                return;

            textFloater.Init(position, Quaternion.identity, null);
            textFloater.SetData(text, color);
        }

        public virtual void EmitAText(string text)
        {
            TextFloater textFloater = textPooler.GetObject() as TextFloater;
            if (textFloater == null)
                return;

            // This overload places the text at the world origin and keeps the text component's
            // current colour.
            textFloater.Init(Vector3.zero, Quaternion.identity, null);
            textFloater.SetData(text);
        }

        public void ClearTexts()
        {
            textPooler.ClearPool();
        }
    }
}
