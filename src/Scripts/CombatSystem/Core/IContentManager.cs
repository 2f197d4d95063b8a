/*
 * Facade over content: holds the storage and its provider, initializes or reinitializes
 * asynchronously, and offers getters per content kind, mostly looked up by an int ID.
 */
using CombatSystem.GamePlay;
using System.Collections.Generic;
using System.Threading.Tasks;
using LevelEditor.Core;

namespace CombatSystem.Core
{
	public interface IContentManager
	{
		IContentDataStorage Storage { get; }

		IContentDataProvider Provider { get; }

		bool Initialized { get; }

		Task InitializeAsync();
		Task ReInitializeAsync();

		IEquipmentData GetEquipmentData(int weaponID);

		IEquipmentGraphicData GetEquipmentGraphicData(int graphicID);

		ISpellData GetSpellData(int spellID);

		ICharacterData GetCharacterData(int id);

		IVfxData GetVfxData(int id);

		IProjectileData GetProjectileData(int id);

		ILevelMapConfig GetLevelMapConfig(int id);

		ILevelObjectGroup GetLevelObjectGroup(int id);

		/// <summary>
		/// Takes both a floor id and a dungeonId, where most getters take a single key.
		/// </summary>
		IDungeonFloorConfig GetDungeonFloorConfig(int id, int dungeonId);

		/// <summary>
		/// GetAreaConfigs returns a whole list for a group ID, and GetAreaConfig takes a group ID
		/// plus an area ID.
		/// </summary>
		List<ILevelSpawningAreaConfig> GetAreaConfigs(int groupID);

		ILevelSpawningAreaConfig GetAreaConfig(int groupID, int areaID);

		IMonsterData GetMonsterData(int id);

		/// <summary>
		/// Takes a uint level, matching the uint-keyed MonsterStrengthConfigs table.
		/// </summary>
		IMonsterStrength GetMonsterStrengthConfig(uint level);

		IDungeonConfig GetDungeonConfig(int id);

		IMonsterStatModifier GetMonsterStatModifier(int modifierID);
		
		IPropShadowColorConfig GetPropShadowColor(int themeID);

		ISfxData GetSfxData(int id);

		ISfxPlayData GetSfxPlayData(int id);
		/// <summary>
		/// GetCameraSettings is overloaded: by id for one entry, and with no argument returning an
		/// array.
		/// </summary>
		ICameraSettings GetCameraSettings(int id);
		IHudConfig GetHudConfig(int id);
		/// <summary>
		/// Returns a List for one dungeon ID, so several experience entries can belong to one
		/// dungeon.
		/// </summary>
		List<IExperiencePerFloorConfig> GetDungeonExperienceConfigs(int dungeonID);
		IDungeonBuffConfig GetDungeonBuffConfig(int buffID);
		ITierBuffPriorityConfig GetTierPriority(int tier);
		/// <summary>
		/// Tier priorities and stat definitions each have a single-item getter and a list getter.
		/// </summary>
		List<ITierBuffPriorityConfig> GetAllTiersPriority();
		IStatDefinition GetStatDefinition(int id);
		List<IStatDefinition> GetAllStatsDefinition();
		ICharacterStatsData GetCharacterStatData(int charId);
		IStatAddedConfig GetStatAddedConfig(int id);
		ICameraSettings[] GetCameraSettings();
		IBuffAddData GetSpellBuffAddData(int id);
		IDungeonThemeConfig GetDungeonThemeConfig(int id);
		IEnvironmentLightConfig GetEnvironmentLightConfig(int id);
		IAdventureConfig GetAdventureConfig(int id);
		IDungeonRewardConfig GetDungeonRewardConfig(int id);
		IMedalRankConfig GetMedalRankConfig(int id);
		IBackgroundMusicConfig GetBackgroundMusicConfig(int id);
		IGameplayMusicThemeConfig GetGameplayMusicThemeConfig(int id);
		IGameItem GetGameItem(int id);
		/// <summary>
		/// Looked up by adventure ID plus floor index.
		/// </summary>
		IAdventureMode1AdditionalConfig GetAdventureMode1AdditionalConfig(int adventureID, int floorIndex);
		IDungeonUnlockCondition GetDungeonUnlockCondition(int id);
		IFeatureUnlockConfig GetFeatureLockConfig(int id);
		/// <summary>
		/// Account experience is looked up by level rather than by ID.
		/// </summary>
		IAccountExpConfig GetAccountExpConfig(int level);
		IDungeonReviveConfig GetDungeonReviveConfig(int id);
		ISurvivalConfig GetSurvivalConfig(int id);
	}
}
