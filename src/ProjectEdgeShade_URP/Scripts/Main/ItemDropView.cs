/*
 * Drop scatters the view from a position with a random jump. SetAddtionData stores an item and
 * amount and loads the item's icon. Claim credits the stored item to the loot system, then after
 * 0.75 s lets Update fly the view toward Target. On arrival the view hides and plays an effect.
 * Data must be set before Claim, or nothing is credited.
 */
using System;
using CombatSystem.Component;
using CombatSystem.Core;
using ScriptableObjectArchitecture;
using DG.Tweening;
using UnityEngine;
namespace CombatSystem.GamePlay
{
    public class ItemDropView : BaseDropView
    {
        [SerializeField] private SpriteRenderer icn;
        private float speed = 15;
        bool isMove = false;
        IGameItem Data;
        int amount;
        public override void Claim()
        {
            // With no target, nothing is credited and the view never flies.
            if (Target == null) return;
            if (Data != null)
            {
                APIEventManager.Dispatcher.PostEvent(EventID.UserInventoryItemUpdate, null);
                var lootSystem = GameController.Instance.LootSystem;
                lootSystem?.SetCollectGameItem((Data, amount));
            }
            // 0.75 s is longer than Drop's 0.2 s delay plus 0.3 s jump, so when Claim follows Drop
            // at once the jump has ended before flight starts.
            DOVirtual.DelayedCall(0.75f, () => { isMove = true; });
        }
        void Update()
        {
            if (Target == null) return;
            if (isMove)
            {
                var direction = Target.Position - transform.position;
                // Example: 15 units/s at 60 fps gives a 0.25-unit step, equal to the arrival
                // radius checked below.
                transform.position += speed * Time.deltaTime * direction.normalized;
                if (Vector3.Magnitude(transform.position - Target.Position) <= 0.25f)
                {
                    // Once inactive, Update stops running, so the arrival branch runs once per
                    // flight.
                    gameObject.SetActive(false);
                    VfxManager.Instance.VisualizeVfx(112, transform.position, transform.rotation);
                }
            }
        }
        public override void Drop(Vector3 pos)
        {
            Debug.Log("Drop item");
            isMove = false;
            // x and z each get a size of 1.2 to 1.5 with a random sign. Example: 1.3 with a
            // negative sign gives -1.3. So the landing point is never on pos itself.
            float min = 1.2f;
            float max = 1.5f;
            var offset = Vector3.zero;
            offset.x = UnityEngine.Random.Range(min, max);
            offset.x *= UnityEngine.Random.value <= 0.5f ? -1 : 1;
            offset.z = UnityEngine.Random.Range(min, max);
            offset.z *= UnityEngine.Random.value <= 0.5f ? -1 : 1;
            transform.position = pos;
            // Starting at zero scale hides the view until the delayed grow tween, which runs
            // alongside the jump.
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, 0.3f).SetDelay(0.2f);
            transform.DOJump(pos + offset, 1.8f, 1, 0.3f).SetEase(Ease.Linear).SetDelay(0.2f);
        }
        public override void SetAddtionData(object data)
        {
            base.SetAddtionData(data);
            if (data != null)
            {
                // Unboxing cast: data must be this exact tuple type, or it throws
                // InvalidCastException.
                var value = ((IGameItem data, int amount))data;
                if (value.data != null)
                {
                    SetData(value.data, value.amount);
                    SetIcon();
                }
            }
        }
        /// <summary>
        /// async void: the sprite is assigned when loading finishes. A null result leaves the
        /// current sprite in place.
        /// </summary>
        public async void SetIcon()
        {
            if (Data == null) return; ;
            var sprite = await GraphicLoader.Instance.LoadSpriteAsync(Data.IconPath);
            if (sprite != null)
            {
                icn.sprite = sprite;
            }
        }
        public void SetData(IGameItem data, int amount)
        {
            this.amount = amount;
            Data = data;
        }
    }
}
