/*
 * Service for recording gameplay tracking: set up, begin and finish tracking, report damage,
 * enemies, floor config, floor and hero level, and Record.
 */
using CombatSystem.GamePlay;
using LevelEditor.Core;

namespace CombatSystem.Core {
    public interface ITrackingService : IService {
        IGameplayTracking Tracking { get; }

        void Setup();
        void BeginTracking();
        void FinishTracking();
        void TrackingDamage(IDamageInfo damageInfo, IAttackableUnit localPlayer);
        void TrackingEnemy(int enemy = 1);
        void TrackingFloorConfig(IDungeonFloorConfig config, bool isCampaign);
        void TrackingFloor(int floor);
        void TrackingLevelHero(int levelHero);
        void Record();
    }
}
