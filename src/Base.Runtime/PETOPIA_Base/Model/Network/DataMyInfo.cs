/*
 * Account profile shapes from the server, with helpers. The display name falls back from
 * extra_data.nickname to "User {id}". The game_data JSON string is deserialized into
 * GameSettingModel. An avatar code resolves to character data through ContentManager, falling back
 * to the first cached hero. Guild profile, token claims and rename counters are plain data.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class DataLoginToken
{
    public string access_token;
    public string refresh_token;
}

[System.Serializable]
public class DataMyInfo
{
    public int id;
    public string name;
    public string email;
    public string address;
    public string mirai_id;
    public string guest_id;
    public bool is_banned;
    public int gold;
    public int gem;
    public int energy;
    public UpgradeMaterial upgrade_material;
    public int last_update_energy;
    public List<int> game_feature_unlocked;
    public List<Box> boxes;
    public int mirai_point;
    public string ref_code;
    public string ref_from_user_id;
    public List<string> achievement;
    public FreeRename free_rename;
    /// <summary>
    /// A raw JSON string, turned into settings only by GetGameSettingData.
    /// </summary>
    public string game_data;
    public UserGuildProfile user_guild_profile;
    #region     Declare Class
    public class ExtraData
    {
        public string nickname;
        public string avatar_code;
        public string leaderboard_intro;
        public int envelope;

        // Airbridge tracking
        public string air_bridge_id;
        public string air_bridge_channel;
    }
    #endregion
    /// <summary>
    /// Initialised so a profile without extra_data still has an object, though JSON can set it to
    /// null; GetName checks for that.
    /// </summary>
    public ExtraData extra_data = new ExtraData();


    #region     Class Descriptions
    public class UpgradeMaterial
    {
        public int hero;
        public int weapon;
        public int equipment;
    }
    
    public class Box
    {
        public int id;
        public int amount;
    }
    #endregion

    /// <summary>
    /// JsonIgnore keeps this computed name out of serialized JSON.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public string Name
    {

        get
        {
            return GetName();
        }
    }

    /// <summary>
    /// For example id 42 with no nickname gives "User 42", and nickname "Kai" gives "Kai".
    /// </summary>
    private string GetName()
    {
        string name = "User " + id.ToString();
        if (extra_data != null && !string.IsNullOrEmpty(extra_data.nickname))
        {
            name = extra_data.nickname;
        }

        return name;
    }

    /// <summary>
    /// Null or empty game_data gives default settings. Anything else is parsed, so malformed JSON
    /// throws, and the literal "null" returns null.
    /// </summary>
    public GameSettingModel GetGameSettingData()
    {
        if (string.IsNullOrEmpty(game_data))
        {
            return new GameSettingModel();
        }
        else
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<GameSettingModel>(game_data);
        }
    }

    /// <summary>
    /// A numeric code such as "12" looks up character 12 directly. A non-numeric code uses the
    /// ingame_id of the first hero the cached dictionary enumerates. With no cached heroes it
    /// returns null.
    /// </summary>
    public static ICharacterData GetCharacterByAvatarID(string avatarCode)
    {
        ICharacterData characterData = null;
        var heroes = APIManager.Data.VmListHero.DictCachedHero.Values.ToList();
        var contentMgr = ContentManager.Instance;
        if (int.TryParse(avatarCode, out int id))
        {
            characterData = contentMgr.GetCharacterData(id);
        }
        else if (heroes.Count > 0)
        {
            var defaultCode = heroes[0].HeroData.ingame_id;
            characterData = contentMgr.GetCharacterData(defaultCode);
        }
        return characterData;
    }
}

[System.Serializable]
public class UserGuildProfile
{
    public int id;
    public string guild_id;
    public int user_id;

    public UserGuildExtraData extra_data;
    public int trophy;
    public string role;
    public UserGuildData guild;
    public bool is_banned;
}


[System.Serializable]
public class UserGuildData
{
    public string id;
    public string name;
    public int trophy;
    public string guild_symbol;
}

[System.Serializable]
public class UserGuildExtraData
{
    public long join_time;
    public UserGuildDonateData donate;
}

[System.Serializable]
public class UserGuildDonateData
{
    public long date;
    public int trophy_amount;
}

[System.Serializable]
public class CheaterData
{
    public int user_id;
    public string key;

    public string item_id;
    public int item_value;
    public int item_rarity;

    public string equipment_id;
    public int equipment_value;
    public int equipment_rarity;

    public string hero_id;

}

[System.Serializable]
public class TokenExp
{
    public string address;
    public int user_id;
    public string grant_type;
    public int iat;
    public int exp;

    /// <summary>
    /// A separate type from DataMyInfo.Box despite the same shape.
    /// </summary>
    public class Box
    {
        public int id;
        public int amount;
    }
}

[System.Serializable]
public class FreeRename
{
    public int used;
    public int total;

    /// <summary>
    /// True only while used is below total, so used 1 of total 1 is not free.
    /// </summary>
    public bool IsFree()
    {
        if (used < total)
        {
            return true;
        }
        return false;
    }
}
