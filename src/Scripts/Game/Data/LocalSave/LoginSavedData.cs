/*
 * Stores two small records through the local save manager: the login state (policy flag,
 * first-login flag, guest flag, account ID and tokens) and a flag for showing the special offer.
 * Each record reports a storage key through GetKey, and the static helper loads with those same
 * key strings. Loading writes a default record when none is stored, so GetSavedData never hands
 * back null and later loads find data.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using deVoid.UIFramework;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class LoginSavedData : ISavedData
{
    public bool isShowPolicy;
    public bool isFirstLogin;
    public bool isLoginGuest;
    public string accountID;
    public string accessToken;
    public string refreshToken;
    /// <summary>
    /// Defaults for a fresh install: the policy panel shows and the login counts as the first one,
    /// while isLoginGuest keeps its default of false.
    /// </summary>
    public LoginSavedData()
    {
        isShowPolicy = true;
        isFirstLogin = true;
        accountID = "";
        accessToken = "";
        refreshToken = "";
    }

    public string GetKey()
    {
        return "Login";
    }
}

[Serializable]
public class SpecialOfferLocalInfo : ISavedData
{
    public bool canShowSpecialInfo;
    public SpecialOfferLocalInfo()
    {
        canShowSpecialInfo = false;
    }
    public string GetKey()
    {
        return "SpecialInfo";
    }
}

public static class LoginSavedDataHerlper
{
    private static string key = "Login";
    private static string specialKey = "SpecialInfo";
    /// <summary>
    /// Returns the stored login record, or on first use saves a default one so that later loads
    /// find it.
    /// </summary>
    public static LoginSavedData GetSavedData()
    {
        var localSave = CombatSystem.Content.LocalSaveManager.GetInstance();
        LoginSavedData savedData = localSave.LoadData<LoginSavedData>(key);
        if (savedData == null)
        {
            savedData = new LoginSavedData();
            localSave.Save(savedData);
        }
        return savedData;
    }
    
    /// <summary>
    /// A null record is ignored, so nothing stored is overwritten.
    /// </summary>
    public static void SavedData(LoginSavedData data)
    {
        var localSave = CombatSystem.Content.LocalSaveManager.GetInstance();
        if (data == null)
            return;
        localSave.Save(data);
    }

    /// <summary>
    /// A missing record is created with canShowSpecialInfo false and saved, so the first call
    /// returns false.
    /// </summary>
    public static bool GetSpecialInfo()
    {
        var localSaved = CombatSystem.Content.LocalSaveManager.GetInstance();
        var savedData = localSaved.LoadData<SpecialOfferLocalInfo>(specialKey);
        if(savedData == null)
        {
            savedData = new SpecialOfferLocalInfo();
            localSaved.Save(savedData);
        }    
        return savedData.canShowSpecialInfo;   
    }    

    /// <summary>
    /// Unlike GetSpecialInfo, a missing record is not saved first; it is written once, already
    /// holding the new value.
    /// </summary>
    public static void SavedSpecialInfoData(bool canOpenSpecialInfo)
    {
        var localSaved = CombatSystem.Content.LocalSaveManager.GetInstance();
        var savedData = localSaved.LoadData<SpecialOfferLocalInfo>(specialKey);
        if (savedData == null)
        {
            savedData = new SpecialOfferLocalInfo();
        }
        savedData.canShowSpecialInfo = canOpenSpecialInfo;
        localSaved.Save(savedData);
    }
}
