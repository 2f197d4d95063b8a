/*
 * Collects gameplay statistics for one run into Tracking.Data and hands them to its Record method.
 * BeginTracking and FinishTracking bracket play time, while the other methods add damage and
 * monster counts or set the mode, floor and level fields. Setup starts a new GameplayTracking,
 * discarding what was gathered.
 */
using System;
using UnityEngine;

namespace CombatSystem.Core
{
    public class TrackingService : ITrackingService
    {
        private IGameplayTracking tracking;
        /// <summary>
        /// Creates a GameplayTracking on first use if the field is null.
        /// </summary>
        public IGameplayTracking Tracking => tracking ?? (tracking = new GameplayTracking());
        
        TimeSpan timeStart;
        TimeSpan timeEnd;

        public TrackingService()
        {
            tracking = new GameplayTracking();
        }
        public void Setup()
        {
            tracking = new GameplayTracking();
        }
        public void BeginTracking()
        {
            timeStart = System.DateTime.Now.TimeOfDay;
        }
        /// <summary>
        /// Play time is stored as whole seconds in a string, so 95.7 seconds becomes "95"; both
        /// times come from the local clock's time of day.
        /// </summary>
        public void FinishTracking()
        {
            timeEnd = DateTime.Now.TimeOfDay;
            var timePlay = timeEnd - timeStart;
            this.Tracking.Data.TimePlay = ((int)timePlay.TotalSeconds).ToString();
        }
        
        /// <summary>
        /// Counts only hits dealt by the local player that were neither blocked nor missed, adding
        /// physical and magic damage together.
        /// </summary>
        public void TrackingDamage(IDamageInfo damageInfo, IAttackableUnit localPlayer)
        {
            if (damageInfo == null) return;
            if (damageInfo.FromUnit != localPlayer) return;
            if (damageInfo.IsBlocked || damageInfo.IsMissed) return;
            this.Tracking.Data.DamageCount += damageInfo.PhysicDamage + damageInfo.MagicDamage;
            
        }

        public void TrackingEnemy(int enemy = 1)
        {
            this.Tracking.Data.MonsterCount += enemy;
        }

        /// <summary>
        /// Mode is the prefix plus the theme id, so a campaign floor with theme 3 gives "Campaign
        /// 3".
        /// </summary>
        public void TrackingFloorConfig(LevelEditor.Core.IDungeonFloorConfig config, bool isCampaign)
        {
            if(config == null) return;
            var tempMode = string.Empty;
            tempMode += isCampaign ? "Campaign " : "Advanture ";

            tempMode += config.ThemeID;

            this.Tracking.Data.Mode = tempMode;
            this.Tracking.Data.LevelMonster = (int)config.MonsterLevel;
        }

        public void TrackingFloor(int floor)
        {
            this.Tracking.Data.Floor = floor;
        }

        public void TrackingLevelHero(int levelHero)
        {
            this.Tracking.Data.LevelHero = levelHero;
        }

        public void Record()
        {
            if(this.Tracking == null) return;
            this.Tracking.Record();
        }
    }


   
}
