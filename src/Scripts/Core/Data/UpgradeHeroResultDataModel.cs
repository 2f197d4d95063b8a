/*
 * Serializable hero fields with no equipment or nft data; unlike HeroDataModel, ingame_id here is
 * a string.
 */
using System;

[Serializable]
public class UpgradeHeroResultDataModel
{
    public int id;
    public string ingame_id;
    public int owner_id;
    public string hero_type;
    public string hero_class;
    public bool default_own;
    public bool shown;
    public int default_skin_id;
    public int level;
    public int rarity;
}
