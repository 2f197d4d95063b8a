/*
 * Serializable data holders for a hero record. HeroDataModel carries the hero's fields, its
 * equipped list of HeroEquipmentDataModel entries and an NftDataModel that starts as a new object.
 * NftDataModel holds NftBonusStatDataModel id/value pairs and passive skill ids.
 * HeroEquipmentDataModel can be filled by hand or built from an EquipmentDataModel.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Core;

[Serializable]
public class HeroDataModel
{
    public int id;
    public int ingame_id;
    public int owner_id;
    public string hero_type;
    public string hero_class;
    public bool default_own;
    public bool shown;
    public int default_skin_id;
    public int level;
    public int rarity;
    public List<HeroEquipmentDataModel> equipped;
    public NftDataModel nft_data = new NftDataModel();
    public int? nft_id;
    public bool isTestHero = false;
}

[Serializable]
public class NftDataModel
{
    public int test_nft_rarity;
    public string nft_rarity;
    public List<NftBonusStatDataModel> statsTemp = new List<NftBonusStatDataModel>();
    public List<int> passive_skill_ids = new List<int>();
}

[Serializable]
public class HeroEquipmentDataModel
{
    public int id;
    public int hero_id;
    public int equipment_id;
    public EquipmentType equipment_type;
    public EquipmentDataModel equipment;

    /// <summary>
    /// Written out because declaring the constructor below removes the implicit parameterless one.
    /// </summary>
    public HeroEquipmentDataModel()
    {
    }
    
    /// <summary>
    /// Fills every field from data: id takes data.id, equipment_id takes data.ingame_id, and
    /// equipment stores data itself.
    /// </summary>
    public HeroEquipmentDataModel(int heroId, EquipmentDataModel data)
    {
        id = data.id;
        hero_id = heroId;
        equipment_id = data.ingame_id;
        equipment_type = data.equipment_type;
        equipment = data;
    }
}

[Serializable]
public class NftBonusStatDataModel
{
    public int id;
    public float value;

}
