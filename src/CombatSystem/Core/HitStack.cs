/*
 * Tracks a per-spell stack of consecutive hits and adds or removes buffs on the spell owner as the
 * stack changes. A caller arms the stack with PreHit and then reports the result with Hit, which
 * raises the count and applies the configured buffs. OnUpdate runs a timer that drops the stack
 * and ends those buffs after 5 units of deltaTime pass with no accepted hit. HitMaxStack does the
 * same drop once the count reaches Data.MaxStack. SetActive(false) or a null Data turns every
 * operation into a no-op.
 */
using CombatSystem.Content;
using CombatSystem.GamePlay;
using System.Linq;

namespace CombatSystem.Core
{
    public class HitStack : IHitStack
    {
        /// <summary>
        /// Number of accepted hits since the last reset. The timeout in OnUpdate or HitMaxStack
        /// sets it back to 0.
        /// </summary>
        private int HitCount;

        /// <summary>
        /// Set by PreHit and cleared by the next Hit, so each PreHit lets at most one Hit count. A
        /// Hit without a PreHit before it is ignored.
        /// </summary>
        private bool CanHit;
        private bool CanActive;
        public IHitStackData Data { get; set; }
        public ISpell Owner { get; set; }
        public int Count => HitCount;
        /// <summary>
        /// Time accumulated since the last accepted Hit or reset. OnUpdate compares it against 5.
        /// </summary>
        private float cTime = 0;

        public HitStack(IHitStackData data, ISpell owner)
        {
            Data = data;
            HitCount = 0;
            this.Owner = owner;
            cTime = 0;
            SetActive(true);
        }

        /// <summary>
        /// Shared guard for AddBuff, OnUpdate, Hit, IsMaxStack and GetLastHitData. It fails when
        /// Data is null or the stack was deactivated.
        /// </summary>
        private bool ValidateData()
        {
            return Data!=null&&CanActive;
        }

        private void AddBuff()
        {
            if (!ValidateData())
            {
                return;
            }
            var owner = Owner.Owner;
            var buffIDs=Data.BuffAddDatas.Select(x=>x.ID);
            // Passes the spell's owner as both of the last two arguments, so the buffs are applied
            // by and to the same character.
            Owner.ApplyBuffs(buffIDs, owner, owner);
        }

        private void EndBuff()
        {
            foreach (IBuffAddData buffAddData in Data.BuffAddDatas)
            {
                // Buffs are added by their add-data IDs but ended by the BuffID looked up here.
                // This method has no ValidateData check; both of its callers have already
                // validated.
                var buffData = ContentManager.Instance.GetSpellBuffAddData(buffAddData.ID);
                Owner.Owner.EndBuff(buffData.BuffID);
            }
        }

        public void SetActive(bool active)
        {
            CanActive = active;
        }

        public void PreHit()
        {
            CanHit = true;
        }
        public void OnUpdate(float deltaTime)
        {
            if (!ValidateData())
            {
                return;
            }

            // The timer only advances while the game is Running, so pauses do not expire the
            // stack.
            if (GameController.Instance.GameControllerStates.CurrentStates != GameStates.Running)
            {
                return;
            }
           
            cTime += deltaTime;
            if (cTime >= 5)
            {
                this.HitCount = 0;
                EndBuff();
                cTime = 0;
            }
        }

        public void Hit(bool isHit)
        {
            if (!ValidateData())
            {
                return;
            }
            if (!CanHit)
            {
                return;
            }
            CanHit = false;
            // The timer resets before the NeedHit check, so a reported miss still keeps the stack
            // alive without raising it.
            cTime = 0;
            if (Data.NeedHit)
            {
                if (isHit)
                {
                    HitCount++;
                    AddBuff();
                }
            }
            else
            {
                HitCount++;
                AddBuff();
            }
        }

        public void HitMaxStack()
        {
            if (!IsMaxStack())
            {
                return;
            }
            // Example: with MaxStack 3, the third counted hit makes IsMaxStack true, and this call
            // resets the count to 0 and ends the buffs.
            HitCount = 0;
            EndBuff();
        }
        public bool IsMaxStack()
        {
            if (!ValidateData()) { return false; }
            return HitCount >= Data.MaxStack;
        }

        public LastHitData GetLastHitData()
        {
            if (ValidateData()==false) return null;
            return Data.LastHitData;
        }

    }
}
