/*
 * Carries a user's adventure progress counters under a user_data object, with one accessor that
 * hands that object back.
 */
using LevelEditor.Core;
using UnityEngine;

[System.Serializable]
public class AdventureV2UserData
{
    public AdventureV2UserDataModel user_data;

    /// <summary>
    /// Returns user_data as it is, or null when the payload had none, so callers must null-check
    /// the result.
    /// </summary>
    public AdventureV2UserDataModel GetAdventureChallengeProgress()
    {
        if (user_data == null)
        {
            return null;
        }
        
        return user_data;
    }
}

[System.Serializable]
public class AdventureV2UserDataModel
{
    public int max_floor;
    public int session_loop;
    public int session_count;
    public int session_reset;
}
