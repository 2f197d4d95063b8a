/*
 * Maps one dungeon config entry from JSON onto IDungeonConfig. Private JsonProperty fields hold
 * the raw values, and the public properties convert them. Nullable ints read as -1 when missing,
 * the play cost item is kept as text and parsed to int, and the experience gain type is kept as a
 * string and parsed to an enum. Buff ID lists are copied when set. DungeonPlayDataModel exposes a
 * list of these as IDungeonConfig.
 */
using System.Collections.Generic;
using System.Linq;
using LevelEditor.Core;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class DungeonDataModel : IDungeonConfig
{
    public int ID { get => this.id; set => this.id = value;}
    public string IconPath { get => this.iconPath; set => this.iconPath = value; }
    public string Name { get => this.name; set => this.name = value; }
    public string Description { get => this.description; set => this.description = value; }
    public bool IsListingOnUI { get => this.isListingOnUI; set => this.isListingOnUI = value; }
    /// <summary>
    /// Returns -1 when unlockConditionID was absent or null in the JSON, so a caller cannot tell a
    /// missing value from a stored -1.
    /// </summary>
    public int UnlockConditionID
    {
        get
        {
            if (this.unlockConditionID == null)
            {
                return -1;
            }
            else
            {
                return (int)this.unlockConditionID;
            }
        }
        set
        {
            this.unlockConditionID = value;
        }
    }
    /// <summary>
    /// Uses the same -1 rule as UnlockConditionID: a missing floorNum reads as -1, and setting any
    /// value makes the field non-null again.
    /// </summary>
    public int FloorNum
    {
        get
        {
            if (this.floorNum == null)
            {
                return -1;
            }
            else
            {
                return (int)this.floorNum;
            }
        }
        set
        {
            this.floorNum = value;
        }
    }
    public int DungeonID { get => this.dungeonID; set => this.dungeonID = value; }
    /// <summary>
    /// The value is stored as a string. The getter parses it with Convert.ToInt32: "12" reads as
    /// 12, null gives 0, and non-numeric text throws FormatException. The setter writes decimal
    /// text back, so 12 is stored as "12".
    /// </summary>
    public int PlayCostItem
    {
        get => System.Convert.ToInt32(this.playCostItem);
        set => this.playCostItem = value.ToString();
    }

    /// <summary>
    /// Reads as -1 when playCostItemAmount is missing, unlike PlayCostItem, which yields 0 for a
    /// missing value.
    /// </summary>
    public int PlayCostItemAmount
    {
        get
        {
            if (this.playCostItemAmount == null)
            {
                return -1;
            }
            else
            {
                return (int)this.playCostItemAmount;
            }
        }
        set
        {
            this.playCostItemAmount = value;
        }
    }
    public int EnergyPlayCost { get; set; }
    public IEnumerable<int> RewardIDs { get; set; }

    public int PowerUp { get => this.powerUp; set => this.powerUp = value; }
    public int PowerUpMaxFloor { get => this.powerUpMaxFloor; set => this.powerUpMaxFloor = value; }
    public float ExperiencePerPower { get => this.experiencePerPower; set => this.experiencePerPower = value; }

    public float ExperienceGain { get => this.experiencePerGain; set => this.experiencePerGain = value; }

    /// <summary>
    /// The string is parsed on every read with Enum.TryParse, which matches names case-sensitively
    /// and also accepts numeric text. Null, empty or unknown text yields
    /// ExperienceGainType.Undefined. The setter stores the enum name, so a defined value survives a
    /// round trip.
    /// </summary>
    public ExperienceGainType ExperienceGainType
    {
        get
        {
            if (System.Enum.TryParse<ExperienceGainType>(this.experiencePerGainType, out var parsedType))
            {
                return parsedType;
            }
            else
            {
                return ExperienceGainType.Undefined;
            }
        }
        set => this.experiencePerGainType = value.ToString();
    }
    /// <summary>
    /// The setters copy the input into a new List with ToList, so later changes to the caller's
    /// sequence do not reach this model, and a null input throws ArgumentNullException. The getters
    /// return the stored list itself.
    /// </summary>
    public IEnumerable<int> BuffIDs { get =>this.buffIds; set => this.buffIds = value.ToList();}
    public IEnumerable<int> BuffIDsPlus { get => buffIDsPlus; set => buffIDsPlus = value.ToList();}

    public int DungeonReviveConfigID { get => this.dungeonReviveConfigID; set => this.dungeonReviveConfigID = value; }

    public int BuffRerollPaymentConfigID
    {
        get => this.buffRerollPaymentConfigID;
        set => this.buffRerollPaymentConfigID = value;
    }

    [JsonProperty("id")] private int id;
    [JsonProperty("name")] private string name;
    [JsonProperty("description")] private string description;
    [JsonProperty("note")] private string note;
    [JsonProperty("iconPath")] private string iconPath;
    [JsonProperty("isListingOnUI")] private bool isListingOnUI;
    [JsonProperty("unlockConditionID")] private int ?unlockConditionID;
    [JsonProperty("playCostItem")] private string playCostItem;
    [JsonProperty("playCostItemAmount")] private int ?playCostItemAmount;
    [JsonProperty("floorNum")] private int ?floorNum;
    [JsonProperty("dungeonID")] private int dungeonID;
    [JsonProperty("powerUp")] private int powerUp;
    [JsonProperty("powerUpMaxFloor")] private int powerUpMaxFloor;
    [JsonProperty("experiencePerPower")] private float experiencePerPower;
    [JsonProperty("experiencePerGain")] private float experiencePerGain;
    [JsonProperty("experiencePerGainType")] private string experiencePerGainType;
    [JsonProperty("buffIds")] private List<int> buffIds;
    [JsonProperty("buffIDsPlus")] private List<int> buffIDsPlus;
    [JsonProperty("dungeonReviveConfigID")] private int dungeonReviveConfigID;
    [JsonProperty("buffRerollPaymentConfigID")] private int buffRerollPaymentConfigID;
}
