/*
 * JSON shapes for arena matches. ArenaMatchInfo is filled from the match endpoint's "data", its
 * players list uses MatchPlayerData, and ValidateToken returns a single MatchPlayerData.
 */
using System.Collections.Generic;

[System.Serializable]
public class ArenaMatchInfo
{
    public int id;
    public string mode;          
    public string instance_host;      
    public int instance_port;      
    public bool is_over;
    public List<MatchPlayerData> players;             
    public List<float> betting_rewards; 
}


[System.Serializable]
public class MatchPlayerData
{
    public int user_id;
    public string hero;
    public string weapon;
    public int hero_skin;
    public int position;
    public int team;        
    public bool bot;
    /// <summary>
    /// Nullable, so a null or absent JSON value stays null instead of becoming 0.
    /// </summary>
    public float? betting_amount;

    public string GetName()
    {
        // Built only from user_id, for example 7 gives "User 7".
        return $"User {user_id}";
    }
}


[System.Serializable]
public class ArenaRoomConnectData
{
    public int gameId;    
    public string host;
    public int port;         
}
