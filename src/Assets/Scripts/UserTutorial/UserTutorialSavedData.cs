/*
 * Serializable save record holding a list of tutorial IDs, stored under the fixed key that GetKey
 * returns.
 */
using System.Collections.Generic;
using CombatSystem.Core;

[System.Serializable]
public class UserTutorialSavedData : ISavedData
{
    public List<int> tutIds;

    public UserTutorialSavedData()
    {
        tutIds = new List<int>();
    }

    public string GetKey()
    {
        return "user_tutorial_key";
    }

    /// <summary>
    /// Replaces the list with 0 through count minus 1. Count 3 gives {0, 1, 2}, and zero or less
    /// gives an empty list.
    /// </summary>
    public void SaveAllTut(int count)
    {
        tutIds = new List<int>();
        for (int i = 0; i < count; i++) tutIds.Add(i);
    }

    //skip tut1
    public void SkipTut1()
    {
        // Each skip method replaces the whole list instead of adding to it.
        tutIds = new List<int>() { 1 };
    }

    // skip tut2
    public void SkipTut2()
    {
        tutIds = new List<int>() { 1, 2, 3, 4 };
    }
}
