using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface IHitStack
    {
        void Hit(bool isHit);

        /// <summary>
        /// hit the max stack 
        /// </summary>
        void HitMaxStack();

        bool IsMaxStack();

        /// <summary>
        /// call this function when the target is already hit by the previous hit.
        /// This function will reset the last hit data status,
        /// Hit immediately when the target is already hit by the previous hit
        /// </summary>
        void PreHit();

        /// <summary>
        /// Get the last hit data to create 
        /// </summary>
        LastHitData GetLastHitData();

        void SetActive(bool active);

        void OnUpdate(float deltaTime);

        // hit stack data
        ISpell Owner { get; set; }

        IHitStackData Data { get; set; }

        int Count { get; }

    }


    public interface IHitStackData
    {
        /// <summary>
        /// Hit Stack id , this id is saved in Spell Data
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// DNeedHit is true mean the skill cannot be executed if target is not hit
        /// Normally skill with NeedHit is true must be the channeling behavior skill
        /// </summary>
        bool NeedHit { get; set; }

        /// <summary>
        /// Max hit stack
        /// </summary>
        int MaxStack { get; set; }

        /// <summary>
        /// Buff to add for each stack hit
        /// </summary>
        List<IBuffAddData> BuffAddDatas { get; }

        /// <summary>
        /// The data for the last hit
        /// </summary>
        LastHitData LastHitData { get; }
    }
}
