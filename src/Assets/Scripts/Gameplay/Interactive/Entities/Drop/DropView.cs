/*
 * Pickup visuals dropped into the world, built on a base class that holds the collecting unit, the
 * owning drop controller and extra data, with coin, equipment and heart variants. Each variant's
 * Drop places the object, grows it from zero scale and hops it to a random nearby spot. After a
 * delay, Claim sets a flag that makes Update fly the object toward Target each frame. Within 0.25
 * units it hides itself and plays an effect. The base listens for the hero-revived event so Target
 * follows the revived unit. Equipment drops report their item when claimed, and heart drops heal
 * on arrival and claim themselves.
 */
using System;
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.Content;
using DG.Tweening;

namespace CombatSystem.GamePlay
{
    public abstract class BaseDropView : MonoBehaviour
    {
        /// <summary>
        /// Controller that owns this view; HeartDropView casts it to HeartDropControl to read its
        /// heal data.
        /// </summary>
        public BaseDropControl Own;
        /// <summary>
        /// Unit the drop flies to; while it is null, Claim and Update in every variant do nothing.
        /// </summary>
        public IAttackableUnit Target { set; get; }
        public object AdditionData { set; get; }

        /// <summary>
        /// Paired with the removal in OnDestroy; an override of either must call base to keep
        /// registration and removal balanced.
        /// </summary>
        protected virtual void Awake()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.HeroRevived, OnHeroRevived);
        }
        protected virtual void OnDestroy()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.HeroRevived, OnHeroRevived);
        }
        /// <summary>
        /// The event payload is the revived unit, which replaces Target so a pickup already in
        /// flight heads to the live unit; a null payload throws instead of clearing Target.
        /// </summary>
        protected virtual void OnHeroRevived(object obj)
        {
            if (obj == null)
            {
                throw new System.Exception("REVIVE HERO OBJECT NULL");
            }
            Target = (IAttackableUnit)obj;
        }

        /// <summary>
        /// Call before Drop or Claim, since both the fly-in and the claim logic depend on Target
        /// being set.
        /// </summary>
        public virtual void Init(IAttackableUnit target, BaseDropControl own)
        {
            this.Target = target;
            Own = own;
        }

        public abstract void Drop(Vector3 pos);
        public abstract void Claim();

        public virtual void SetAddtionData(object data)
        {
            AdditionData = data;
        }
    }

    public class CoinDropView : BaseDropView
    {
        /// <summary>
        /// Cleared by Drop and set by Claim's delayed callback; while false, Update leaves the
        /// position to the drop tweens.
        /// </summary>
        bool isMove;

        /// <summary>
        /// Units per second for the fly-in; at 60 fps one step is 15 / 60 = 0.25, the same as the
        /// arrival distance.
        /// </summary>
        float speed = 15;

        public override void Claim()
        {
            if (Target == null) return;

            // The 0.75 s wait starts the fly-in after the 0.2 s delay plus 0.3 s drop tweens have
            // finished.
            DOVirtual.DelayedCall(0.75f, () =>
            {
                isMove = true;
            });
        }

        void Update()
        {
            if (Target == null) return;

            if (isMove)
            {
                var dir = (Target.Position - transform.position);
                transform.position += dir.normalized * Time.deltaTime * speed;
                // Arrival test runs after the step, so an object that reaches the 0.25 radius is
                // hidden in that same frame.
                if (Vector3.Magnitude(transform.position - Target.Position) <= 0.25f)
                {
                    // The object is deactivated rather than destroyed, and the effect plays at the
                    // spot where it vanished.
                    gameObject.SetActive(false);
                    VfxManager.Instance.VisualizeVfx(112, transform.position, transform.rotation);
                } 
            }
        }

        public override void Drop(Vector3 pos)
        {
            isMove = false;

            // Each axis gets a size from 1.2 to 1.5 with a random sign, so the landing point lies
            // in one of four diagonal bands and never within 1.2 of pos on either axis; for
            // example 1.3 with a negative sign gives x = -1.3.
            float min = 1.2f;
            float max = 1.5f;
            Vector3 randomOffset = Vector3.zero;
            randomOffset.x = UnityEngine.Random.Range(min, max);
            randomOffset.x *= UnityEngine.Random.value <= 0.5f ? -1 : 1;

            randomOffset.z = UnityEngine.Random.Range(min, max);
            randomOffset.z *= UnityEngine.Random.value <= 0.5f ? -1 : 1;

            transform.position = pos;
            // Starts invisible; DOScale grows it to full size over the same delayed 0.3 s window
            // as the jump.
            transform.localScale = Vector3.zero;

            transform.DOScale(Vector3.one, 0.3f).SetDelay(0.2f);
            // A single linear hop of height 1.8 to the offset point.
            transform.DOJump(pos + randomOffset, 1.8f, 1, 0.3f).SetEase(Ease.Linear).SetDelay(0.2f);
        }
    }

    public class EquipDropView : BaseDropView
    {
        /// <summary>
        /// Renderer that receives the item icon once it has loaded.
        /// </summary>
        [SerializeField] SpriteRenderer icn;
        bool isMove;

        float speed = 15;

        /// <summary>
        /// Item taken from the additional data; while it is null, Claim skips reporting and SetIcon
        /// returns early.
        /// </summary>
        IEquipmentData Data;
        int rarityId;

        public override void Claim()
        {
            if (Target == null) return;

            // Reporting happens at claim time, before the fly-in, so the item is counted even if
            // the visual never arrives. One unit is posted with its rarity, and the pair is added
            // to the loot list only when a loot system exists.
            if (Data != null)
            {
                var evData = new EquipUpdateEventData(Data.ID, 1, rarityId);
                APIEventManager.Dispatcher.PostEvent(EventID.UserEquipItemUpdate, evData);

                var lootSystem = GameController.Instance.LootSystem;
                lootSystem?.CollectedEquipDatas.Add((Data, rarityId));
            }

            DOVirtual.DelayedCall(0.75f, () =>
            {
                isMove = true;
            });
        }

        void Update()
        {
            if (Target == null) return;

            if (isMove)
            {
                var dir = (Target.Position - transform.position);
                transform.position += dir.normalized * Time.deltaTime * speed;
                if (Vector3.Magnitude(transform.position - Target.Position) <= 0.25f)
                {
                    gameObject.SetActive(false);
                    VfxManager.Instance.VisualizeVfx(112, transform.position, transform.rotation);
                }
            }
        }

        public override void Drop(Vector3 pos)
        {
            isMove = false;

            float min = 1.2f;
            float max = 1.5f;
            Vector3 randomOffset = Vector3.zero;
            randomOffset.x = UnityEngine.Random.Range(min, max);
            randomOffset.x *= UnityEngine.Random.value <= 0.5f ? -1 : 1;

            randomOffset.z = UnityEngine.Random.Range(min, max);
            randomOffset.z *= UnityEngine.Random.value <= 0.5f ? -1 : 1;

            transform.position = pos;
            transform.localScale = Vector3.zero;

            transform.DOScale(Vector3.one, 0.3f).SetDelay(0.2f);
            transform.DOJump(pos + randomOffset, 1.8f, 1, 0.3f).SetEase(Ease.Linear).SetDelay(0.2f);
        }

        /// <summary>
        /// Expects an object[] with the rarity int at index 0 and the IEquipmentData at index 1,
        /// for example { 2, item } gives rarityId 2. The rarity is stored even when the item is
        /// null.
        /// </summary>
        public override void SetAddtionData(object data)
        {
            base.SetAddtionData(data);
            if (data != null)
            {
                var objdata = data as object[];
                var item = (IEquipmentData)objdata[1];
                rarityId = (int)objdata[0];
                if (item != null)
                {
                    SetData(item);
                    SetIcon();
                }   
            }
        }

        /// <summary>
        /// As an async void method, it lets the caller continue before the icon appears; the sprite
        /// is assigned only if loading returned one.
        /// </summary>
        public async void SetIcon()
        {
            if (Data == null) return;

            var icon = await GraphicLoader.Instance.LoadSpriteAsync(Data.IconPath);
            if (icon != null)
            {
                icn.sprite = icon;
            }
        }

        public void SetData(IEquipmentData data)
        {
            Data = data;
        }
    }

    public class HeartDropView : BaseDropView
    {
        bool isMove;
        const int HEART_HEAL_VFX_ID = 113;
        const int HP_STAT_ID = 1;
        float speed = 15;

        /// <summary>
        /// Cast on every access, so Own must be a HeartDropControl for the heal to work.
        /// </summary>
        private HeartDropControl heartOwn => (HeartDropControl)Own;

        public override void Claim()
        {
            if (Target == null) return;

            // Hearts wait 1.5 s before flying, twice the coin and equipment delay.
            DOVirtual.DelayedCall(1.5f, () =>
            {
                isMove = true;
            });
        }

        void Update()
        {
            if (Target == null) return;

            if (isMove)
            {
                var dir = (Target.Position - transform.position);
                transform.position += dir.normalized * Time.deltaTime * speed;
                if (Vector3.Magnitude(transform.position - Target.Position) <= 0.25f)
                {
                    // PercentHeal is a percentage. For example, 20 becomes 0.2, and with a total
                    // HP stat of 500 the heal is 100.
                    float valueHeal = (heartOwn.Data as IHeartDropable).Data.PercentHeal * 0.01f;
                    float totalAmount = Target.Stats.GetBaseStatByID(HP_STAT_ID).Total * valueHeal;

                    // The unit heals itself, with no spell source or projectile attached.
                    Helper.GameplayHelper.TriggerTakeHealAction(new HealEventParameters()
                    {
                        From = Target,
                        Target = Target,
                        SpellSource = default,
                        Amount = totalAmount,
                        Projectile = null
                    });
                    gameObject.SetActive(false);
                    VfxManager.Instance.VisualizeVfx(HEART_HEAL_VFX_ID, transform.position, transform.rotation);
                }
            }
        }

        public override void Drop(Vector3 pos)
        {
            isMove = false;

            float min = 1.2f;
            float max = 1.5f;
            Vector3 randomOffset = Vector3.zero;
            randomOffset.x = UnityEngine.Random.Range(min, max);
            randomOffset.x *= UnityEngine.Random.value <= 0.5f ? -1 : 1;

            randomOffset.z = UnityEngine.Random.Range(min, max);
            randomOffset.z *= UnityEngine.Random.value <= 0.5f ? -1 : 1;

            transform.position = pos;
            transform.localScale = Vector3.zero;

            transform.DOScale(Vector3.one, 0.3f).SetDelay(0.2f);
            transform.DOJump(pos + randomOffset, 1.8f, 1, 0.3f).SetEase(Ease.Linear).SetDelay(0.2f);
            // Hearts claim themselves on drop, so no outside Claim call is needed; the fly-in
            // starts 1.5 s later.
            Claim();
        }
    }
}
