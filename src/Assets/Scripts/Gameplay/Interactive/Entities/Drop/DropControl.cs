/*
 * Spawns and tracks loot drops: each control binds a droppable data object to a prefab view, and
 * when the data invokes its OnDrop callback the control takes that many view copies from a Unity
 * object pool, drops them at the position last passed to Drop, and keeps them in a list for
 * claiming or teardown. The coin variant also posts inventory and UI events on claim and keeps a
 * running coin total that it reports to the loot system.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;

namespace CombatSystem.GamePlay
{
    public abstract class BaseDropControl 
    {
        public abstract void Drop(Vector3 pos);
        public abstract void Claim();
        public abstract void Reset();
        public abstract int GetTotal();
        public abstract void AddTotal(int total);
        public abstract void SetTotal(int total);
    }

    public abstract class DropControlWrapper<T1, T2> : BaseDropControl
        where T1 : ILevelDropable
        where T2 : BaseDropView
    {
        public T1 Data;
        public T2 View;
        protected IObjectPool<T2> pool;
        protected List<T2> objSpawneds;
        private Vector3 dropPos;

        public DropControlWrapper(T1 data, T2 view)
        {
            Init(data, view);
            // The pool clones the View prefab on demand, and taking or returning a copy only
            // toggles its active state.
            pool = new ObjectPool<T2>(OnCreate, OnGet, OnRelease);
            objSpawneds = new();
            // Paired with RemoveListener in the finalizer.
            APIEventManager.Dispatcher.RegisterListener(EventID.HeroRevived, OnHeroRevived);
        }

        ~DropControlWrapper()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.HeroRevived, OnHeroRevived);
        }

        /// <summary>
        /// Views spawned after a revive receive this new target, because OnDropListener passes
        /// View.Target to each copy.
        /// </summary>
        void OnHeroRevived(object obj)
        {
            if (obj == null)
            {
                throw new System.Exception("REVIVE HERO OBJECT NULL");
            }
            View.Target = (IAttackableUnit)obj;
        }

        void OnRelease(T2 obj)
        {
            obj.gameObject.SetActive(false);
        }

        void OnGet(T2 obj)
        {
            obj.gameObject.SetActive(true);
        }

        T2 OnCreate()
        {
            return Object.Instantiate(View);
        }

        public virtual void Init(T1 data, T2 view)
        {
            this.Data = data;
            View = view;
            // Plain assignment, so this control replaces any earlier OnDrop handler on the same
            // data object.
            this.Data.OnDrop = OnDropListener;
        }

        public override void Claim()
        {
            if (Data == null) return;

            // The list is not emptied here, so claimed views stay tracked until Reset.
            foreach (var spawned in objSpawneds)
            {
                spawned.Claim();
            }
        }

        public override void Drop(Vector3 pos)
        {
            if (Data == null) return;

            dropPos = pos;
            this.Data.Drop();
        }

        /// <summary>
        /// Totals are tracked only by subclasses that override these; the base reports zero and
        /// ignores updates.
        /// </summary>
        public override int GetTotal()
        {
            return 0;
        }

        public override void AddTotal(int total)
        {
            
        }

        public override void SetTotal(int total)
        {
            
        }

        /// <summary>
        /// Views go back to the pool first, then their GameObjects are destroyed and the pool is
        /// cleared, so no destroyed instance can be handed out again.
        /// </summary>
        public override void Reset()
        {
            foreach (var obj in objSpawneds)
            {
                pool.Release(obj);
            }
            foreach (var obj in objSpawneds)
            {
                Object.Destroy(obj.gameObject);
            }
            pool.Clear();
            objSpawneds.Clear();
        }

        /// <summary>
        /// Every copy lands at the same dropPos and receives the same additionData, e.g. count 3
        /// adds three views to objSpawneds.
        /// </summary>
        void OnDropListener(int count, object additionData = null)
        {
            for (int i = 0; i < count; i++)
            {
                T2 view = pool.Get();

                view.Init(View.Target, this);

                view.SetAddtionData(additionData);

                view.Drop(dropPos);

                objSpawneds.Add(view);
            }
        }

    }

    public class CoinDropControl : DropControlWrapper<ICoinDropable, CoinDropView>
    {
        /// <summary>
        /// Item id used both for the inventory update and for the loot system report.
        /// </summary>
        static int coinId = 401002;

        int total;

        public CoinDropControl(ICoinDropable data, CoinDropView view) : base(data, view)
        {
            total = 0;
        }

        /// <summary>
        /// Spawned views are claimed first; the coin reward follows only when data is present.
        /// </summary>
        public override void Claim()
        {
            base.Claim();

            if (Data == null) return;

            IncreaseCoin();
        }

        void IncreaseCoin()
        {
            var item = ContentManager.Instance.GetGameItem(coinId);
            var updateData = new InventoryUpdateEventData();

            // The whole TotalCoin of the data is granted once per claim, not per view: TotalCoin
            // 50 adds 50 to the inventory and to the field total.
            int total = Data.TotalCoin;
            updateData.data.Add(item.ID, new InventoryUpdateData((uint)total, InventoryUpdateData.UpdateType.Add));

            APIEventManager.Dispatcher.PostEvent(EventID.UserInventoryItemUpdate, updateData);

            AddTotal(total);

            APIEventManager.Dispatcher.PostEvent(EventID.UpdateUICoinCollected);
        }

        public override int GetTotal()
        {
            return total;
        }

        /// <summary>
        /// The loot system receives only this added amount, not the running total.
        /// </summary>
        public override void AddTotal(int amount)
        {
            base.AddTotal(amount);

            total += amount;

            var lootSystem = GameController.Instance.LootSystem;
            if (lootSystem != null)
            {
                var item = ContentManager.Instance.GetGameItem(coinId);
                lootSystem.SetCollectGameItem((item, amount));
            }
        }

        /// <summary>
        /// Overwrites the running total without reporting anything to the loot system.
        /// </summary>
        public override void SetTotal(int total)
        {
            base.SetTotal(total);
            this.total = total;
        }
    }

    /// <summary>
    /// Equipment, heart and item drops use the base pooling and claim behaviour unchanged.
    /// </summary>
    public class EquipDropControl : DropControlWrapper<IEquipDropable, EquipDropView>
    {
        public EquipDropControl(IEquipDropable data, EquipDropView view) : base(data, view)
        {
        }
    }

    public class HeartDropControl : DropControlWrapper<ILevelDropable, HeartDropView>
    {
        public HeartDropControl(ILevelDropable data, HeartDropView view) : base(data, view)
        {
        }
    }

    public class ItemDropControl : DropControlWrapper<IItemDropable, ItemDropView>
    {
        public ItemDropControl(IItemDropable data, ItemDropView view) : base(data, view)
        {
        }
    }
}
