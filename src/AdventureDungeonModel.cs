/*
 * Holds one adventure dungeon entry read from JSON. Each snake_case key is bound to a private
 * field by JsonProperty, and a matching read-write property exposes that field through
 * IAdventureConfig. DungeonPlayDataModel keeps a list of these and hands them out as
 * IAdventureConfig, so code outside the class reads and writes only through the properties. No
 * property here validates or converts its value.
 */
using CombatSystem.Core;
using Doozy.Runtime.UIManager;
using LevelEditor.Core;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class AdventureDungeonModel : IAdventureConfig
{
    public int ID { get => this.id; set => this.id = value; }
    public int DungeonID { get => this.dungeon_id; set => this.dungeon_id = value; }
    public string Name { get => this.name; set => this.name = value; }
    public string Description { get => this.description; set => this.description = value; }
    public string BannerImagePath { get => this.banner_image_path; set => this.banner_image_path = value; }
    public int FirstBuffs { get => this.first_buffs; set => this.first_buffs = value; }
    public bool Active { get => this.active; set => this.active = value; }
    public int RetryCount { get => this.retry_count; set => this.retry_count = value; }
    public int FreeRetryCount { get => this.free_retry_count; set => this.free_retry_count = value; }
    public AdventureResetType ResetType { get => this.reset_type; set => this.reset_type = value; }
    public UINameType DetailLayoutType { get => this.detail_layout_type; set => this.detail_layout_type = value; }
    public SceneNameType GamePlayScene { get => this.game_play_scene; set => this.game_play_scene = value;}
    public int FeatureLockID { get => this.feature_lock_id; set => this.feature_lock_id = value; }

    /// <summary>
    /// NextReset and NextResetType are plain long values passed through unchanged; NextResetType is
    /// a long, unlike ResetType, which is typed as AdventureResetType.
    /// </summary>
    public long NextReset { get => this.next_reset; set => this.next_reset = value; }
    public long NextResetType { get => this.next_reset_type; set => this.next_reset_type = value; }

    /// <summary>
    /// The property name differs from its backing field, so the JSON key is
    /// reroll_payment_config_id, not BuffRerollPaymentConfigID.
    /// </summary>
    public int BuffRerollPaymentConfigID { get => this.reroll_payment_config_id; set => this.reroll_payment_config_id = value; }

    [JsonProperty("id")] private int id;
    [JsonProperty("dungeon_id")] private int dungeon_id;
    [JsonProperty("name")] private string name;
    [JsonProperty("description")] private string description;
    [JsonProperty("banner_image_path")] private string banner_image_path;
    [JsonProperty("first_buffs")] private int first_buffs;
    /// <summary>
    /// Enum-typed fields such as reset_type, detail_layout_type and game_play_scene are filled by
    /// the JSON converter directly, with no fallback value in this class, unlike
    /// DungeonDataModel.ExperienceGainType.
    /// </summary>
    [JsonProperty("reset_type")] private AdventureResetType reset_type;
    [JsonProperty("active")] private bool active;
    [JsonProperty("retry_count")] private int retry_count;
    [JsonProperty("free_retry_count")] private int free_retry_count;
    [JsonProperty("detail_layout_type")] private UINameType detail_layout_type;
    [JsonProperty("game_play_scene")] private SceneNameType game_play_scene;
    [JsonProperty("feature_lock_id")] private int feature_lock_id;

    [JsonProperty("next_reset")]
    private long next_reset;

    [JsonProperty("next_reset_type")]
    private long next_reset_type;

    [JsonProperty("reroll_payment_config_id")]
    private int reroll_payment_config_id;
}
